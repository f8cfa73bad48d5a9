/*
 * Keeps the service-year list and the selected year in step with the active-year provider in both
 * directions, and creates new years. Setting SelectedYear from outside calls SetActiveYear on the
 * provider, and a change raised by the provider is copied into SelectedYear. The _syncing flag
 * marks writes that come from the provider, so they aren't sent back to it. The constructor
 * subscribes to the provider's event and loads the registry at once. Creating a year runs a
 * dialog, builds the year on a background thread, refreshes the list, selects the year and can
 * then ask for navigation to group management.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
public sealed partial class YearSelectorViewModel : ObservableObject
{
    private readonly IServiceYearService _service;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    private readonly IDialogService _dialogService;
    private readonly IStatusReporter _statusReporter;
    private readonly IGroupManagementNavigator _groupManagementNavigator;
    private readonly System.Collections.ObjectModel.ObservableCollection<int> _years = new();
    /// <summary>
    /// True while this class copies the provider's year into SelectedYear; OnSelectedYearChanged
    /// and the provider handler both return early while it is set.
    /// </summary>
    private bool _syncing;
    public YearSelectorViewModel(
        IServiceYearService service,
        IActiveServiceYearProvider activeYearProvider,
        IDialogService dialogService,
        IStatusReporter statusReporter,
        IGroupManagementNavigator groupManagementNavigator)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(activeYearProvider);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(statusReporter);
        ArgumentNullException.ThrowIfNull(groupManagementNavigator);
        _service = service;
        _activeYearProvider = activeYearProvider;
        _dialogService = dialogService;
        _statusReporter = statusReporter;
        _groupManagementNavigator = groupManagementNavigator;
        _activeYearProvider.ActiveYearChanged += OnActiveYearChangedExternally;
        RefreshFromRegistry();
    }
    public IReadOnlyList<int> Years => _years;
    [ObservableProperty]
    private int _selectedYear;
    public bool HasYears => _years.Count > 0;
    // Re-read the registry.
    public void RefreshFromRegistry()
    {
        var registryYears = _service.ListYears();
        var hadYears = _years.Count > 0;
        var previous = SelectedYear;
        _syncing = true;
        try
        {
            ReplaceYears(registryYears);
            // Because _syncing is set, this assignment doesn't call SetActiveYear again.
            SelectedYear = _activeYearProvider.ActiveYear;
        }
        finally
        {
            _syncing = false;
        }
        // If the year is unchanged, the generated property raises no notification, even though
        // Years was cleared and refilled. It is raised here so bindings read it again, but only
        // for a nonzero year that is still in the list, such as 2024 before and after with Years
        // [2023, 2024].
        if (SelectedYear == previous && SelectedYear != 0 && _years.Contains(SelectedYear))
        {
            OnPropertyChanged(nameof(SelectedYear));
        }
        // HasYears is computed, so it is notified by hand, and only when it flips, such as going
        // from no years to one.
        if (hadYears != _years.Count > 0)
        {
            OnPropertyChanged(nameof(HasYears));
        }
    }
    private void ReplaceYears(IReadOnlyList<int> years)
    {
        _years.Clear();
        foreach (var year in years)
        {
            _years.Add(year);
        }
    }
    private void OnActiveYearChangedExternally(object? sender, EventArgs e)
    {
        if (_syncing)
        {
            return;
        }
        _syncing = true;
        try
        {
            SelectedYear = _activeYearProvider.ActiveYear;
        }
        finally
        {
            _syncing = false;
        }
    }
    /// <summary>
    /// The singular form is used only for a count of exactly 1; 0 and 2 or more take the plural.
    /// </summary>
    private static string PolishPublisherWord(int count)
        => count == 1 ? Strings.PublisherWordSingular : Strings.PublisherWordPlural;
    partial void OnSelectedYearChanged(int value)
    {
        if (_syncing)
        {
            return;
        }
        // Zero or negative values are never passed to the provider.
        if (value <= 0)
        {
            return;
        }
        _activeYearProvider.SetActiveYear(value);
    }
    [RelayCommand]
    private async Task CreateYearAsync()
    {
        // The dialog proposes the year and refuses one already in the registry.
        int? requested = await _dialogService.ShowNewServiceYearAsync(_years.Count == 0, _years.ToHashSet());
        // A null result ends the command with nothing changed.
        if (requested is null)
        {
            return;
        }
        CreateServiceYearResult result;
        try
        {
            // CreateYear runs on a thread-pool thread. If it throws, the message is shown as an
            // error status and the list and selection stay as they were.
            result = await Task.Run(() => _service.CreateYear(requested.Value));
        }
        catch (Exception ex)
        {
            _statusReporter.Report(StatusSeverity.Error, ex.Message);
            return;
        }
        // The refresh comes first so the new year is in Years. The assignment after it runs
        // outside _syncing, so it also makes that year active. A year that already exists is
        // only selected.
        RefreshFromRegistry();
        SelectedYear = result.Year;
        // The success status and the groups prompt appear only when a new year was actually
        // created.
        if (result.Outcome != CreateServiceYearOutcome.Created)
        {
            return;
        }
        _statusReporter.Report(StatusSeverity.Success, Strings.YearCreatedStatus(result.Year));
        // If the user confirms, a navigation request is made for the new year.
        if (await _dialogService.ShowConfirmAsync(Strings.GroupsPromptTitle, Strings.GroupsPromptMessage(result.Year)))
        {
            _groupManagementNavigator.RequestNavigation(result.Year);
        }
    }
}
