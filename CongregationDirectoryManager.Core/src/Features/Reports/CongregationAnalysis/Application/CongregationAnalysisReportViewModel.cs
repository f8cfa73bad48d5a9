using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.CongregationAnalysis.Application;

/// <summary>
/// Widok zbiorczy „Analiza zboru" dla aktywnego roku służbowego.
/// Dla każdej grupy zboru buduje projekcję odwiedzin nadzorcy obwodu
/// (<see cref="ICoVisitProjectionService.BuildGroupFiles(int, bool)"/>)
/// i prezentuje grupy jedna po drugiej.
///
/// Stronicowanie list na ekranie jest zapamiętywane w ustawieniach
/// (<see cref="AppSettingKeys.CongregationAnalysisPagingEnabled"/>,
/// <see cref="AppSettingKeys.CongregationAnalysisPageSize"/>); zmiana
/// stronicowania od razu dzieli już załadowane listy bez ponownego
/// budowania projekcji (zob. <see cref="ApplyPaging()"/>).
/// </summary>
public sealed partial class CongregationAnalysisReportViewModel : ObservableObject
{
    private readonly ICoVisitProjectionService _projection;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IKartotekaNavigator _navigator;
    private readonly IStatusReporter _status;
    private readonly ISettingsStore _settings;
    private readonly ICircuitOverseerVisitExportService _export;
    private readonly IDialogService _dialogs;

    /// <summary>
    /// True na czas odczytu wartości początkowych
    /// (<see cref="PagingEnabled"/> / <see cref="PageSize"/>) z ustawień,
    /// aby ich callbacki nie zapisywały z powrotem tej samej wartości.
    /// </summary>
    private bool _suppressPagingPersist;

    /// <summary>
    /// False dopóki konstruktor nie odczyta ustawień — zmiana
    /// <see cref="IncludeOutOfRangePioneers"/> w tym czasie nie zapisuje
    /// ustawień ani nie uruchamia <see cref="Recompute()"/>.
    /// </summary>
    private bool _initialized;

    public ObservableCollection<CongregationAnalysisGroupViewModel> Groups { get; } = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedGroup))]
    [NotifyPropertyChangedFor(nameof(SelectedGroupPositionLabel))]
    [NotifyPropertyChangedFor(nameof(CanGoPrevGroup))]
    [NotifyPropertyChangedFor(nameof(CanGoNextGroup))]
    [NotifyCanExecuteChangedFor(nameof(PrevGroupCommand))]
    [NotifyCanExecuteChangedFor(nameof(NextGroupCommand))]
    [NotifyCanExecuteChangedFor(nameof(GenerateGroupPdfCommand))]
    private CongregationAnalysisGroupViewModel? selectedGroup;

    public bool HasSelectedGroup => SelectedGroup != null;

    public bool HasGroups => Groups.Count > 0;
    public bool HasMultipleGroups => Groups.Count > 1;

    [ObservableProperty]
    public partial string StatusText { get; private set; }

    /// <summary>
    /// Przekazywane do projekcji grup; zmiana jest zapisywana w ustawieniach
    /// i przelicza wszystkie grupy.
    /// </summary>
    [ObservableProperty]
    private bool includeOutOfRangePioneers;

    partial void OnIncludeOutOfRangePioneersChanged(bool value)
    {
        if (!_initialized) return;
        _settings.Set(AppSettingKeys.CongregationAnalysisIncludeOutOfRangePioneers, value);
        Recompute();
    }

    /// <summary>
    /// The second figure is the 1-based position. For example, group number 7 at index 1 of 3
    /// groups passes "7", "2" and "3".
    /// </summary>
    public string SelectedGroupPositionLabel => SelectedGroup == null
        ? ""
        : string.Format(Strings.GroupPositionFormat,
            N(SelectedGroup.Number), N(Groups.IndexOf(SelectedGroup) + 1), N(Groups.Count));

    public bool CanGoPrevGroup => SelectedGroup != null && Groups.IndexOf(SelectedGroup) > 0;
    public bool CanGoNextGroup => SelectedGroup != null && Groups.IndexOf(SelectedGroup) < Groups.Count - 1;

    /// <summary>
    /// Stronicowanie list na ekranie; zmiana jest zapisywana w ustawieniach
    /// i od razu stosowana do już załadowanych grup.
    /// </summary>
    [ObservableProperty]
    private bool pagingEnabled;

    partial void OnPagingEnabledChanged(bool value)
    {
        if (!_suppressPagingPersist)
            _settings.Set(AppSettingKeys.CongregationAnalysisPagingEnabled, value);
        ApplyPaging();
    }

    [ObservableProperty]
    private int pageSize;

    partial void OnPageSizeChanged(int value)
    {
        // A value below 1 is replaced by 1 and the method returns. The reassignment re-enters this
        // callback, which then stores and applies 1, so a size below 1 is never saved or used for
        // paging.
        if (value < 1) { PageSize = 1; return; }
        if (!_suppressPagingPersist)
            _settings.Set(AppSettingKeys.CongregationAnalysisPageSize, value);
        ApplyPaging();
    }

    private void ApplyPaging()
    {
        foreach (var g in Groups)
            g.ApplyPaging(PagingEnabled, PageSize);
    }

    public CongregationAnalysisReportViewModel(
        ICoVisitProjectionService projection,
        IActiveServiceYearProvider activeYear,
        IKartotekaNavigator navigator,
        IStatusReporter status,
        ISettingsStore settings,
        ICircuitOverseerVisitExportService export,
        IDialogService dialogs)
    {
        StatusText = "";

        ArgumentNullException.ThrowIfNull(projection);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(navigator);
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(export);
        ArgumentNullException.ThrowIfNull(dialogs);
        _projection = projection;
        _activeYear = activeYear;
        _navigator = navigator;
        _status = status;
        _settings = settings;
        _export = export;
        _dialogs = dialogs;

        // Callbacks still call ApplyPaging while suppressed, but Groups is empty at this point, so
        // nothing is split.
        _suppressPagingPersist = true;
        PagingEnabled = _settings.Get(AppSettingKeys.CongregationAnalysisPagingEnabled);
        PageSize = Math.Max(1, _settings.Get(AppSettingKeys.CongregationAnalysisPageSize));
        _suppressPagingPersist = false;

        // _initialized is still false here, so this assignment neither writes the setting back nor
        // triggers a recompute.
        IncludeOutOfRangePioneers = _settings.Get(AppSettingKeys.CongregationAnalysisIncludeOutOfRangePioneers);

        // A change of the active service year recomputes all groups.
        _activeYear.ActiveYearChanged += (_, _) => Recompute();

        // This is set only after every setting has been read. The single Recompute call below is
        // then the first load of the groups.
        _initialized = true;

        Recompute();
    }

    [RelayCommand(CanExecute = nameof(CanGoPrevGroup))]
    private void PrevGroup()
    {
        // IndexOf also returns -1 for a group not in Groups. Either way no move happens.
        var i = SelectedGroup == null ? -1 : Groups.IndexOf(SelectedGroup);
        if (i > 0) SelectedGroup = Groups[i - 1];
    }

    [RelayCommand(CanExecute = nameof(CanGoNextGroup))]
    private void NextGroup()
    {
        var i = SelectedGroup == null ? -1 : Groups.IndexOf(SelectedGroup);
        if (i >= 0 && i < Groups.Count - 1) SelectedGroup = Groups[i + 1];
    }

    /// <summary>
    /// Otwiera raport służby osoby o podanym kluczu
    /// (<see cref="CoVisitRow.PersonKey"/>).
    /// </summary>
    [RelayCommand]
    private void OpenMember(string? key)
    {
        // A null or empty key is ignored, and nothing is opened.
        if (!string.IsNullOrEmpty(key))
            _navigator.OpenServiceReportFor(key);
    }

    /// <summary>
    /// Zapisuje analizę wybranej grupy (z celami pionierów) jako plik PDF wskazany przez użytkownika.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelectedGroup))]
    private async Task GenerateGroupPdfAsync()
    {
        try
        {
            var group = _projection.BuildGroupFiles(_activeYear.ActiveYear, IncludeOutOfRangePioneers)
                .FirstOrDefault(g => g.Number == SelectedGroup?.Number);
            if (group is null)
                return;
            var path = await _dialogs.SaveFileAsync(
                Strings.CongregationAnalysisGeneratePdfTooltip, group.File.FileBaseName + ".pdf", ".pdf", "PDF");
            if (string.IsNullOrEmpty(path))
                return;
            await Task.Run(() => CoVisitPdfWriter.Write(path, group.File with { ShowPioneerGoals = true }, null));
            _dialogs.OpenFile(path);
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error,
                string.Format(Strings.CongregationAnalysisLoadErrorFormat, ex.Message));
        }
    }

    /// <summary>
    /// Przelicza wszystkie grupy zboru dla aktywnego roku służbowego,
    /// zachowując wybraną grupę, jeśli nadal istnieje w nowym wyniku.
    /// </summary>
    public void Recompute()
    {
        // The group is remembered by its number rather than by instance, because every group view
        // model is rebuilt below.
        var previousNumber = SelectedGroup?.Number;

        Groups.Clear();
        var year = _activeYear.ActiveYear;
        if (year <= 0)
        {
            SelectedGroup = null;
            StatusText = Strings.NoServiceYear;
            RaiseGroupFlags();
            return;
        }

        try
        {
            foreach (var file in _projection.BuildGroupFiles(year, IncludeOutOfRangePioneers))
                Groups.Add(new CongregationAnalysisGroupViewModel(file, PagingEnabled, PageSize));

            // If the earlier number is gone, the first group is selected instead. With no groups,
            // the selection becomes null.
            SelectedGroup = Groups.FirstOrDefault(g => g.Number == previousNumber)
                ?? Groups.FirstOrDefault();
            StatusText = string.Format(Strings.CongregationAnalysisStatusFormat, N(Groups.Count));
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error,
                string.Format(Strings.CongregationAnalysisLoadErrorFormat, ex.Message));
        }

        // These are raised explicitly because HasGroups, the position label and the can-go flags
        // depend on Groups. When SelectedGroup keeps the same value, for example null to null, its
        // generated notifications do not fire.
        RaiseGroupFlags();
        OnPropertyChanged(nameof(SelectedGroupPositionLabel));
        OnPropertyChanged(nameof(CanGoPrevGroup));
        OnPropertyChanged(nameof(CanGoNextGroup));
        PrevGroupCommand.NotifyCanExecuteChanged();
        NextGroupCommand.NotifyCanExecuteChanged();
    }

    private void RaiseGroupFlags()
    {
        OnPropertyChanged(nameof(HasGroups));
        OnPropertyChanged(nameof(HasMultipleGroups));
    }

    /// <summary>
    /// Invariant culture keeps the digits independent of the current UI culture's number
    /// formatting.
    /// </summary>
    private static string N(int value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
