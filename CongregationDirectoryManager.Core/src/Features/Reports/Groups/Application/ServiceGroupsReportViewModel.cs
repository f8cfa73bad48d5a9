/*
 * Drives the service groups report screen. For the active service year it loads a snapshot of
 * groups from the group management service and wraps each group in a roster card. Recompute
 * rebuilds all cards; it runs at construction and whenever the active year changes, and it carries
 * the current search text and paging settings into each new card. Later search and paging changes
 * are pushed to every existing card. Paging values are saved to settings except while the
 * constructor loads them.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupList;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.Groups.Application;

// Stan ekranu raportu grup sluzenia: jedna karta roboczego roku, w niej wszystkie grupy z
// ich opiekunami i pomocnikami.
public sealed partial class ServiceGroupsReportViewModel : ObservableObject
{
    private readonly IGroupManagementService _service;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IKartotekaNavigator _navigator;
    private readonly IStatusReporter _status;
    private readonly ISettingsStore _settings;
    private readonly GroupListExportFlow _groupList;

    /// <summary>
    /// Rebuilt from scratch by Recompute; each card keeps its own filter and paging state.
    /// </summary>
    public ObservableCollection<ServiceGroupRosterCardViewModel> Groups { get; } = new();

    // Generuje PDF listy grup sluzenia dla roboczego roku.
    [RelayCommand(CanExecute = nameof(HasYear))]
    private Task GenerateGroupListPdfAsync() => _groupList.RunAsync(_activeYear.ActiveYear);

    // Tekst wyszukiwania trafia do kazdej karty grupy; puste wyszukiwanie zostawia pelna liste.

    [ObservableProperty]
    public partial string SearchText { get; set; } = "";

    // Stronicowanie: tryb i rozmiar strony zapisywane w ustawieniach, wspolne dla wszystkich
    // kart grup. Flaga ponizej wstrzymuje zapis podczas wczytywania w konstruktorze.

    private bool _suppressPagingPersist;

    [ObservableProperty]
    public partial bool PagingEnabled { get; set; }

    [ObservableProperty]
    public partial int PageSize { get; set; }

    /// <summary>
    /// Pushes the shared paging mode and size into every existing card; newly built cards get them
    /// through their constructor instead.
    /// </summary>
    private void ApplyPaging()
    {
        foreach (var group in Groups) group.ApplyPaging(PagingEnabled, PageSize);
    }

    [ObservableProperty]
    public partial string StatusText { get; private set; } = "";

    public bool HasGroups => Groups.Count > 0;

    /// <summary>
    /// A year of zero or less means no working year, which also disables the PDF command.
    /// </summary>
    public bool HasYear => _activeYear.ActiveYear > 0;

    public ServiceGroupsReportViewModel(
        IGroupManagementService service,
        IActiveServiceYearProvider activeYear,
        IKartotekaNavigator navigator,
        IStatusReporter status,
        ISettingsStore settings,
        GroupListExportFlow groupList)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(navigator);
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(groupList);
        _service = service;
        _activeYear = activeYear;
        _navigator = navigator;
        _status = status;
        _settings = settings;
        _groupList = groupList;

        // Wczytanie zapisanego stronicowania bez ponownego zapisu.
        _suppressPagingPersist = true;
        PagingEnabled = _settings.Get<bool>(AppSettingKeys.ServiceGroupsReportPagingEnabled);
        // A stored value below 1 is raised to 1, so 0 becomes 1. Setting these properties runs the
        // change handlers, which skip saving and apply paging to the still-empty group list.
        PageSize = Math.Max(1, _settings.Get<int>(AppSettingKeys.ServiceGroupsReportPageSize));
        _suppressPagingPersist = false;

        // Zmiana roku przelicza liste grup.
        _activeYear.ActiveYearChanged += (_, _) => Recompute();

        // Runs after paging is loaded, so the first cards are built with the stored paging values.
        Recompute();
    }

    public void Recompute()
    {
        // Clearing first means a missing year or a load failure leaves no cards from an earlier
        // year.
        Groups.Clear();

        var workingYear = _activeYear.ActiveYear;
        if (workingYear <= 0)
        {
            StatusText = Strings.NoServiceYear;
            OnPropertyChanged(nameof(HasGroups));
            return;
        }

        try
        {
            var snapshot = _service.ListGroups(workingYear);
            foreach (var group in snapshot.Groups)
            {
                var card = new ServiceGroupRosterCardViewModel(group, _navigator, PagingEnabled, PageSize);
                // New cards start unfiltered, so an active search is applied to each one before it
                // is added.
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    card.SetSearchFilter(SearchText);
                }

                Groups.Add(card);
            }

            // The status shows the snapshot's group count, not a member count.
            StatusText = string.Format(Strings.ServiceGroupsStatusFormat, snapshot.Groups.Count);
        }
        catch (Exception ex)
        {
            // The error goes to the status reporter. Cards added before the failure remain, and
            // StatusText keeps its previous value.
            _status.Report(StatusSeverity.Error, string.Format(Strings.ServiceGroupsLoadErrorFormat, ex.Message));
        }

        OnPropertyChanged(nameof(HasGroups));
        OnPropertyChanged(nameof(HasYear));
        // The command's enabled state depends on HasYear, which may have changed with the active
        // year.
        GenerateGroupListPdfCommand.NotifyCanExecuteChanged();
    }

    partial void OnSearchTextChanged(string value)
    {
        // Every card receives the new text, including an empty one, which restores its full list.
        foreach (var group in Groups)
        {
            group.SetSearchFilter(value);
        }
    }

    partial void OnPagingEnabledChanged(bool value)
    {
        // Saved unless the constructor is loading the stored value; applied to the cards in either
        // case.
        if (!_suppressPagingPersist) _settings.Set(AppSettingKeys.ServiceGroupsReportPagingEnabled, value);
        ApplyPaging();
    }

    partial void OnPageSizeChanged(int value)
    {
        // Values below 1 are replaced with 1. That assignment runs this handler again with 1,
        // which saves and applies it, and the return keeps the invalid value from being saved or
        // applied.
        if (value < 1)
        {
            PageSize = 1; // ponowne wejscie do OnPageSizeChanged z wartoscia 1
            return;
        }

        if (!_suppressPagingPersist) _settings.Set(AppSettingKeys.ServiceGroupsReportPageSize, value);
        ApplyPaging();
    }
}
