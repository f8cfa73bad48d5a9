/*
 * Wraps a PioneerListViewModel and re-exposes its pioneer lists, search text, commands, sort icons
 * and status, adding previous/next month stepping on top. The constructor subscribes to the inner
 * view model's PropertyChanged, and the handler re-raises each listed property name on this
 * wrapper, so bindings here refresh when the inner state changes. Stepping works on a reversed
 * copy of AvailableMonths and only writes the inner SelectedMonth. The resulting change
 * notification then recomputes the stepper flags and the month text.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Application;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Desktop.Features.Reports.Pioneers.ViewModels;

public sealed partial class PioneerListBrowserViewModel : ObservableObject {
    private readonly PioneerListViewModel _inner;
    /// <summary>
    /// Reversed copy of the inner AvailableMonths. It is replaced whole on each rebuild and never
    /// changed in place.
    /// </summary>
    private List<ServiceMonthSelection> _orderedMonths = new();

    /// <summary>
    /// Only UpdateStepperState sets this flag. The attribute raises CanExecuteChanged on
    /// PreviousMonthCommand, so the command's enabled state follows it.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PreviousMonthCommand))]
    public partial bool CanGoToPreviousMonth { get; private set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextMonthCommand))]
    public partial bool CanGoToNextMonth { get; private set; }

    public PioneerListBrowserViewModel(PioneerListViewModel inner) {
        ArgumentNullException.ThrowIfNull(inner);
        _inner = inner;
        _inner.PropertyChanged += OnInnerPropertyChanged;
        // Runs once at construction so the stepper flags reflect whatever months and selection the
        // inner view model already holds.
        RebuildOrderedMonths();
    }

    public PioneerListViewModel Inner => _inner;

    public IReadOnlyList<PioneerListItem> RegularPioneers => _inner.RegularPioneers;

    public IReadOnlyList<PioneerListItem> AuxiliaryPioneers => _inner.AuxiliaryPioneers;

    public string SearchText {
        get => _inner.SearchText;
        set => _inner.SearchText = value;
    }

    public ICommand SortRegularCommand => _inner.SortRegularCommand;

    public ICommand SortAuxiliaryCommand => _inner.SortAuxiliaryCommand;

    public ICommand OpenServiceReportCommand => _inner.OpenServiceReportCommand;

    public ICommand AddAuxiliaryPioneerCommand => _inner.AddAuxiliaryPioneerCommand;

    public ICommand RemoveAuxiliaryPioneerCommand => _inner.RemoveAuxiliaryPioneerCommand;

    public AppIcon RegularNameSortIcon => _inner.RegularNameSortIcon;

    public AppIcon RegularGroupSortIcon => _inner.RegularGroupSortIcon;

    public AppIcon AuxiliaryNameSortIcon => _inner.AuxiliaryNameSortIcon;

    public AppIcon AuxiliaryGroupSortIcon => _inner.AuxiliaryGroupSortIcon;

    /// <summary>
    /// Read live from the inner list. It is re-raised together with RegularPioneers so the count
    /// never lags the list.
    /// </summary>
    public int RegularPioneersCount => _inner.RegularPioneers.Count;

    public int AuxiliaryPioneersCount => _inner.AuxiliaryPioneers.Count;

    public string StatusText => _inner.StatusText;

    public bool IsBusy => _inner.IsBusy;

    /// <summary>
    /// With no months it shows the localized placeholder. Otherwise it formats the entry at the
    /// current index, which is the last entry when no selection matches.
    /// </summary>
    public string SelectedMonthDisplay =>
        _orderedMonths.Count == 0
            ? Strings.PioneersNoMonths
            : FormatMonth(_orderedMonths[CurrentMonthIndex()]);

    [RelayCommand(CanExecute = nameof(CanGoToPreviousMonth))]
    private void PreviousMonth() => MoveMonth(-1);

    [RelayCommand(CanExecute = nameof(CanGoToNextMonth))]
    private void NextMonth() => MoveMonth(1);

    /// <summary>
    /// Slides <see cref="PioneerListViewModel.SelectedMonth"/> one index along the ordered
    /// list, clamped at both ends.
    /// </summary>
    private void MoveMonth(int delta) {
        // Returning on an empty list avoids Math.Clamp with a max of -1, which is below the min of
        // 0 and would throw.
        if (_orderedMonths.Count == 0) return;
        var current = CurrentMonthIndex();
        // With 5 months and current index 4, a delta of +1 clamps 5 back to 4. Target then equals
        // current and nothing is assigned.
        var target = Math.Clamp(current + delta, 0, _orderedMonths.Count - 1);
        // Stepper flags and display text are not updated here. They refresh when the inner
        // SelectedMonth change notification comes back through OnInnerPropertyChanged.
        if (target != current) _inner.SelectedMonth = _orderedMonths[target];
    }

    /// <summary>
    /// Index of the current period within <see cref="_orderedMonths"/>. Falls back to the last
    /// entry when nothing matching is selected.
    /// </summary>
    private int CurrentMonthIndex() {
        if (_inner.SelectedMonth is { } selected) {
            for (var i = 0; i < _orderedMonths.Count; i++) {
                if (_orderedMonths[i] == selected) return i;
            }
        }
        // A null selection or one absent from the list falls back to the last index. On an empty
        // list this is -1, so every caller checks Count first.
        return _orderedMonths.Count - 1;
    }

    private void OnInnerPropertyChanged(object? sender, PropertyChangedEventArgs e) {
        switch (e.PropertyName) {
            case nameof(PioneerListViewModel.AvailableMonths):
                // A new month list can shift the selected month's index. Rebuilding recomputes
                // both stepper flags, and the display is re-raised.
                RebuildOrderedMonths();
                OnPropertyChanged(nameof(SelectedMonthDisplay));
                break;
            case nameof(PioneerListViewModel.SelectedMonth):
                // The selection may have moved to either end of the list, so both flags are
                // recomputed before the display is refreshed.
                UpdateStepperState();
                OnPropertyChanged(nameof(SelectedMonthDisplay));
                OnPropertyChanged("HasSelectedMonth");
                break;
            case nameof(PioneerListViewModel.RegularPioneers):
                OnPropertyChanged(nameof(RegularPioneers));
                OnPropertyChanged(nameof(RegularPioneersCount));
                break;
            case nameof(PioneerListViewModel.AuxiliaryPioneers):
                OnPropertyChanged(nameof(AuxiliaryPioneers));
                OnPropertyChanged(nameof(AuxiliaryPioneersCount));
                break;
            case nameof(PioneerListViewModel.RegularNameSortIcon):
                OnPropertyChanged(nameof(RegularNameSortIcon));
                break;
            case nameof(PioneerListViewModel.RegularGroupSortIcon):
                OnPropertyChanged(nameof(RegularGroupSortIcon));
                break;
            case nameof(PioneerListViewModel.AuxiliaryNameSortIcon):
                OnPropertyChanged(nameof(AuxiliaryNameSortIcon));
                break;
            case nameof(PioneerListViewModel.AuxiliaryGroupSortIcon):
                OnPropertyChanged(nameof(AuxiliaryGroupSortIcon));
                break;
            case nameof(PioneerListViewModel.StatusText):
                OnPropertyChanged(nameof(StatusText));
                break;
            case nameof(PioneerListViewModel.IsBusy):
                OnPropertyChanged(nameof(IsBusy));
                break;
        }
    }

    /// <summary>
    /// Keeps a reversed copy of AvailableMonths for stepping between periods.
    /// </summary>
    private void RebuildOrderedMonths() {
        // For inner months [A, B, C] this holds [C, B, A]. PreviousMonth steps toward index 0,
        // which is C, the last entry of the inner list.
        _orderedMonths = _inner.AvailableMonths.Reverse().ToList();
        UpdateStepperState();
    }

    private void UpdateStepperState() {
        // Both flags are cleared here because CurrentMonthIndex would return -1 on an empty list.
        if (_orderedMonths.Count == 0) {
            CanGoToPreviousMonth = false;
            CanGoToNextMonth = false;
            return;
        }
        // With 3 months and index 2, previous is enabled and next is disabled. With index 0 it is
        // the reverse.
        var index = CurrentMonthIndex();
        CanGoToPreviousMonth = index > 0;
        CanGoToNextMonth = index < _orderedMonths.Count - 1;
    }

    private static string FormatMonth(ServiceMonthSelection selection) {
        // Months missing from the name map fall back to the month value's own ToString text.
        var name = ServiceMonthNames.Map.TryGetValue(selection.Month, out var n)
            ? n
            : selection.Month.ToString();
        // Invariant culture keeps the year digits the same whatever the current UI culture is.
        return $"{name} {CalendarYearOf(selection).ToString(CultureInfo.InvariantCulture)}";
    }

    /// <summary>
    /// Calendar year of the service month. Sep–Dec belong to the previous calendar year.
    /// </summary>
    private static int CalendarYearOf(ServiceMonthSelection selection) =>
        selection.Month is ServiceMonth.September or ServiceMonth.October or ServiceMonth.November or ServiceMonth.December
            ? selection.ServiceYear - 1
            : selection.ServiceYear;
}
