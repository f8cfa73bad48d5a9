using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Application;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;
using System.ComponentModel;
using System.Globalization;

namespace CongregationDirectoryManager.Desktop.Features.MinistryReporting.ViewModels;

/// <summary>
/// Desktop-side presentation wrapper around the shared
/// <see cref="MinistryReportViewModel"/>.
///
/// The view builds its cards directly from the shared <see cref="MinistryReport"/>:
/// one card per <see cref="GroupReport"/> in <see cref="MinistryReport.Groups"/>
/// (see <see cref="BuildCompositeCards"/>).
///
/// The month picker keeps carousel stepping semantics: the shared VM stores
/// <see cref="MinistryReportViewModel.AvailableMonths"/> most-recent-first, and
/// <see cref="CanGoToPreviousMonth"/>/<see cref="CanGoToNextMonth"/> are expressed in
/// carousel terms. Every wrapper-side index below refers to <see cref="_orderedMonths"/>,
/// the oldest-first order the Previous/Next buttons operate in.
/// <see cref="CurrentMonthIndex"/> projects the inner selection into this space.
///
/// <see cref="SelectedMonthDisplay"/> renders the bare "Month YYYY" label shown in the
/// stepper row.
/// </summary>
public sealed partial class MinistryReportBrowserViewModel : ObservableObject
{
    private readonly MinistryReportViewModel _inner;

    // Display-order copy of inner.AvailableMonths, oldest-first, consumed by the carousel
    // stepper. Kept as the exact reverse of inner.AvailableMonths.
    private List<ServiceMonthSelection> _orderedMonths = [];

    /// <summary>
    /// Wraps a fully-constructed <see cref="MinistryReportViewModel"/>.
    /// </summary>
    public MinistryReportBrowserViewModel(MinistryReportViewModel inner)
    {
        ArgumentNullException.ThrowIfNull(inner);
        _inner = inner;
        _inner.PropertyChanged += OnInnerPropertyChanged;

        // The handler only reacts to later changes, so the months already present on the inner
        // view model must be mirrored here first.
        RebuildOrderedMonths();
    }

    /// <summary>
    /// Inner shared view model, exposed so the view can bind to it directly.
    /// </summary>
    public MinistryReportViewModel Inner => _inner;

    /// <summary>
    /// Convenience pass-through of <see cref="MinistryReportViewModel.Report"/>.
    /// </summary>
    public MinistryReport? Report => _inner.Report;

    /// <summary>
    /// True when the current report has at least one group. Null report and an empty
    /// <see cref="MinistryReport.Groups"/> array are both treated as "nothing to show".
    /// </summary>
    public bool HasReport
    {
        get
        {
            var report = _inner.Report;
            return report is not null && report.Groups.Length > 0;
        }
    }

    /// <summary>Pass-through from inner.</summary>
    public string StatusText => _inner.StatusText;

    /// <summary>Pass-through from inner.</summary>
    public bool IsBusy => _inner.IsBusy;

    /// <summary>
    /// Card list: one card per <see cref="GroupReport"/>, taken directly from
    /// <see cref="MinistryReport.Groups"/> in their stored order. A fresh list on every
    /// read keeps the bindings current when the report is replaced.
    /// </summary>
    public IReadOnlyList<object> CompositeCards => BuildCompositeCards();

    // ---------------------------------------------------------------
    // Month-picker stepper
    // ---------------------------------------------------------------

    /// <summary>
    /// Label for the selected month: month name plus calendar year. With no months
    /// available, the <c>PioneersNoMonths</c> placeholder is shown instead.
    /// </summary>
    public string SelectedMonthDisplay
        => _orderedMonths.Count == 0
            ? Strings.PioneersNoMonths
            : FormatMonth(_orderedMonths[CurrentMonthIndex()]);

    /// <summary>True while an older month exists.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PreviousMonthCommand))]
    public partial bool CanGoToPreviousMonth { get; private set; }

    /// <summary>True while a newer month exists.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextMonthCommand))]
    public partial bool CanGoToNextMonth { get; private set; }

    /// <summary>Walks one month older.</summary>
    [RelayCommand(CanExecute = nameof(CanGoToPreviousMonth))]
    private void PreviousMonth() => MoveMonth(-1);

    /// <summary>Walks one month newer.</summary>
    [RelayCommand(CanExecute = nameof(CanGoToNextMonth))]
    private void NextMonth() => MoveMonth(+1);

    /// <summary>Shared guts of <see cref="PreviousMonth"/> / <see cref="NextMonth"/>.</summary>
    private void MoveMonth(int delta)
    {
        // Without this guard, CurrentMonthIndex returns -1, and Math.Clamp would throw because its
        // max (Count - 1 = -1) would be below its min of 0.
        if (_orderedMonths.Count == 0)
            return;

        var currentOrdered = CurrentMonthIndex();
        // Clamping keeps the target inside the list. Stepping past either end yields the current
        // index, and the check below turns that into a no-op.
        var targetOrdered = Math.Clamp(currentOrdered + delta, 0, _orderedMonths.Count - 1);
        if (targetOrdered == currentOrdered)
            return;

        var target = _orderedMonths[targetOrdered];
        // Assigning the inner selection is the only effect here; the inner PropertyChanged then
        // recomputes the enable flags and the label through OnInnerPropertyChanged.
        _inner.SelectedMonth = target;
    }

    // Index of the inner selection in _orderedMonths. No selection (or one not in the
    // list) falls back to the newest month.
    private int CurrentMonthIndex()
    {
        // The first match in the list wins. A selection that matches nothing falls through to the
        // newest month.
        if (_inner.SelectedMonth is { } selected)
        {
            for (var i = 0; i < _orderedMonths.Count; i++)
            {
                if (_orderedMonths[i] == selected)
                    return i;
            }
        }

        // With an empty list this returns -1, so every caller checks Count == 0 before indexing.
        return _orderedMonths.Count - 1;
    }

    /// <summary>
    /// Builds the card list from <see cref="MinistryReport.Groups"/>, one card per group.
    /// </summary>
    private IReadOnlyList<object> BuildCompositeCards()
    {
        var report = _inner.Report;
        if (report is null || report.Groups.Length == 0)
            return [];

        var cards = new List<object>(report.Groups.Length);
        foreach (var group in report.Groups)
            cards.Add(group);
        return cards;
    }

    private void OnInnerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(MinistryReportViewModel.AvailableMonths):
                RebuildOrderedMonths();
                // The label can change even though SelectedMonth did not, for example when the
                // selection falls back to the newest month.
                OnPropertyChanged(nameof(SelectedMonthDisplay));
                break;

            case nameof(MinistryReportViewModel.SelectedMonth):
                UpdateStepperState();
                OnPropertyChanged(nameof(SelectedMonthDisplay));
                break;

            case nameof(MinistryReportViewModel.Report):
                OnPropertyChanged(nameof(Report));
                OnPropertyChanged(nameof(HasReport));
                // CompositeCards builds a new list on each read, so raising this makes bindings
                // pick up the replaced report's groups.
                OnPropertyChanged(nameof(CompositeCards));
                break;

            case nameof(MinistryReportViewModel.StatusText):
                OnPropertyChanged(nameof(StatusText));
                break;

            case nameof(MinistryReportViewModel.IsBusy):
                OnPropertyChanged(nameof(IsBusy));
                break;
        }
    }

    // -----------------------------------------------------------
    // Stepper-state plumbing
    // -----------------------------------------------------------

    // Re-derives _orderedMonths from inner.AvailableMonths by full reversal.
    private void RebuildOrderedMonths()
    {
        // Copies the inner months into a new list in reversed order. For example, inner [Mar, Feb,
        // Jan] becomes [Jan, Feb, Mar], so Previous (delta -1) moves toward index 0, the oldest
        // month.
        _orderedMonths = _inner.AvailableMonths.Reverse().ToList();
        // The same selection may now sit at a different index or be missing, so the enable flags
        // are re-derived against the new list.
        UpdateStepperState();
    }

    // Previous enables while any older month exists; Next enables while any newer month exists.
    private void UpdateStepperState()
    {
        // Both buttons stay disabled with no months, because CurrentMonthIndex would give -1.
        if (_orderedMonths.Count == 0)
        {
            CanGoToPreviousMonth = false;
            CanGoToNextMonth = false;
            return;
        }

        var current = CurrentMonthIndex();
        // For example, with three months and the selection at index 0, Previous is disabled and
        // Next is enabled.
        CanGoToPreviousMonth = current > 0;
        CanGoToNextMonth = current < _orderedMonths.Count - 1;
    }

    // -----------------------------------------------------------
    // Display formatting
    // -----------------------------------------------------------

    // "September 2025" — month name + the service-year-to-calendar-year mapping.
    private static string FormatMonth(ServiceMonthSelection selection)
    {
        // A month missing from the name map falls back to the enum member's own name.
        var monthName = ServiceMonthNames.Map.TryGetValue(selection.Month, out var name) ? name : selection.Month.ToString();
        // September of service year 2026 renders as "September 2025", while January 2026 stays
        // 2026. The year is formatted independently of the current culture.
        return $"{monthName} {CalendarYearOf(selection).ToString(CultureInfo.InvariantCulture)}";
    }

    // Sep–Dec fall in the calendar year before the service year.
    private static int CalendarYearOf(ServiceMonthSelection selection)
        => selection.Month is ServiceMonth.September or ServiceMonth.October or ServiceMonth.November or ServiceMonth.December
            ? selection.ServiceYear - 1
            : selection.ServiceYear;
}
