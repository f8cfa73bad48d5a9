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
    /// True while this view model writes SelectedYear itself, so OnSelectedYearChanged does not
    /// push that value back to the provider and the change handler does not re-enter.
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
        // Keeps SelectedYear in step when the active year is changed from elsewhere.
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
        // The list and the selection are rebuilt under _syncing, so restoring the provider's
        // active year never writes it back.
        var registryYears = _service.ListYears();
        var hadYears = _years.Count > 0;
        var previous = SelectedYear;
        _syncing = true;
        try
        {
            ReplaceYears(registryYears);
            SelectedYear = _activeYearProvider.ActiveYear;
        }
        finally
        {
            _syncing = false;
        }
        // The generated setter raises nothing for an unchanged value, but the list was just
        // replaced, so raising it again lets a bound selector pick the same year. This is skipped
        // for 0, which means no year.
        if (SelectedYear == previous && SelectedYear != 0 && _years.Contains(SelectedYear))
        {
            OnPropertyChanged(nameof(SelectedYear));
        }
        // HasYears is raised only when the list switches between empty and non-empty.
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
        // Assigning the provider's own year must not call SetActiveYear back into it.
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
    /// Only exactly 1 takes the singular; 0 and every other count take the plural.
    /// </summary>
    private static string PolishPublisherWord(int count)
        => count == 1 ? Strings.PublisherWordSingular : Strings.PublisherWordPlural;
    partial void OnSelectedYearChanged(int value)
    {
        if (_syncing)
        {
            return;
        }
        // A value of 0 or less means nothing is selected and never becomes the active year.
        if (value <= 0)
        {
            return;
        }
        _activeYearProvider.SetActiveYear(value);
    }
    [RelayCommand]
    private async Task CreateYearAsync()
    {
        CreateServiceYearResult result = null!;
        // With no year selected, the current calendar year is requested.
        int? requested = SelectedYear > 0 ? SelectedYear : DateTime.Today.Year;
        var ok = await BusyGuard.RunAsync(_statusReporter, Strings.CreatingYear, () =>
        {
            result = _service.CreateYear(requested!.Value);
        });
        // result is assigned only inside the guarded call, so it is never read when the guard
        // reports false.
        if (!ok)
        {
            return;
        }
        if (result.Outcome == CreateServiceYearOutcome.Created)
        {
            _statusReporter.ShowStatus(Strings.YearCreatedStatus(result.Year));
            // The refresh comes first so the new year is in Years. The assignment after it runs
            // outside _syncing, so it also makes that year active.
            RefreshFromRegistry();
            SelectedYear = result.Year;
            var offer = await _dialogService.DialogConfirmAsync(
                title: Strings.GroupsPromptTitle,
                message: Strings.GroupsPromptMessage(result.Year),
                acceptLabel: Strings.GroupsPromptAccept,
                cancelLabel: Strings.GroupsPromptDecline);
            if (offer)
            {
                _groupManagementNavigator.RequestNavigation(result.Year);
            }
            return;
        }
        // The requested year already exists. It is selected before asking whether to open it or
        // create the next one.
        var publisherWord = PolishPublisherWord(result.TotalPublisherCount);
        _statusReporter.ShowStatus(
            Strings.YearAlreadyExistsStatus(result.Year, result.TotalPublisherCount, publisherWord));
        RefreshFromRegistry();
        SelectedYear = result.Year;
        var answer = await _dialogService.DialogAskAsync(
            title: Strings.YearAlreadyExistsPromptTitle,
            message: Strings.YearAlreadyExistsPromptMessage(result.Year, result.TotalPublisherCount, publisherWord),
            primaryLabel: Strings.YearAlreadyExistsOpenYear,
            secondaryLabel: Strings.YearAlreadyExistsCreateNext,
            cancelLabel: Strings.YearCreateCancel);
        // Primary keeps the existing year selected, and cancelling also leaves it selected. Only
        // Secondary creates a year.
        switch (answer)
        {
            case DialogAnswer.Primary:
                return;
            case DialogAnswer.Secondary:
                var nextResult = _service.CreateNextYearFollowing(result.Year);
                _statusReporter.ShowStatus(Strings.YearCreatedStatus(nextResult.Year));
                RefreshFromRegistry();
                SelectedYear = nextResult.Year;
                var nextOffer = await _dialogService.DialogConfirmAsync(
                    title: Strings.GroupsPromptTitle,
                    message: Strings.GroupsPromptMessage(nextResult.Year),
                    acceptLabel: Strings.GroupsPromptAccept,
                    cancelLabel: Strings.GroupsPromptDecline);
                if (nextOffer)
                {
                    _groupManagementNavigator.RequestNavigation(nextResult.Year);
                }
                return;
        }
    }
}
