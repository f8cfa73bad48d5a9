using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;

/// <summary>One row of the Pioneer analysis for a service year. Titled by the publisher; the excuse
/// flags (special consideration / limited circumstances) neutralise the danger marker; the status
/// badge carries the verdict. It also opens the publisher's service report.</summary>
public sealed partial class PioneerAnalysisRowViewModel : ObservableObject
{
    private readonly PioneerAnalysisRow _row;
    private readonly bool _isForwardLooking;
    private readonly int _serviceYear;
    private readonly IPioneerAnalysisService _service;
    private readonly IKartotekaNavigator _navigator;
    private readonly IStatusReporter _status;
    private readonly Action _refresh;
    private readonly PioneerGoalSettings _goals;

    public PioneerAnalysisRowViewModel(PioneerAnalysisRow row, bool isForwardLooking, int serviceYear,
        IPioneerAnalysisService service, IKartotekaNavigator navigator, IStatusReporter status,
        Action refresh, PioneerGoalSettings goals)
    {
        _row = row;
        _isForwardLooking = isForwardLooking;
        _serviceYear = serviceYear;
        _service = service;
        _navigator = navigator;
        _status = status;
        _refresh = refresh;
        _goals = goals;
        // The edit fields start from the row's saved values. HasHelpNote reads the row, not these
        // fields, so unsaved edits do not change the highlight.
        EditHelpDate = row.HelpConversationDate;
        EditHelpNotes = row.HelpConversationNotes;
    }

    public int PublisherId => _row.PublisherId;
    public string Key => _row.Key;
    public string DisplayName => _row.DisplayName;
    public string GroupLabel => _row.GroupLabel;

    public int ServiceHoursYtd => _row.ServiceHoursYtd;
    public int ThresholdSumYtd => _row.ThresholdSumYtd;
    public int ActivePioneerMonths => _row.ActivePioneerMonths;
    public int ForecastYearEnd => _row.ForecastYearEnd;
    public int ProratedThreshold => _row.ProratedThreshold;
    public int ProratedGoal => _row.ProratedGoal;

    /// Display cells: a dash stands in when there is nothing to show.
    public string CreditedDisplay => _row.CreditedHoursYtd == 0 ? "—" : Num(_row.CreditedHoursYtd);
    /// <summary>
    /// The dash depends on reported months, not hours, so a month reported with zero hours shows
    /// "0".
    /// </summary>
    public string ServiceHoursDisplay => _row.ReportedMonths == 0 ? "—" : Num(_row.ServiceHoursYtd);
    public string AverageDisplay => _row.ReportedMonths == 0
        ? "—" : _row.AveragePerMonth.ToString("0.0", CultureInfo.InvariantCulture);
    /// <summary>The single metric the eye scans and the control sorts on: reported hours per month.
    /// Colour-keyed (good / danger); the year-end forecast sits alongside.</summary>
    public string MetricDisplay => AverageDisplay;
    /// <summary>
    /// Unlike the other cells, the forecast never falls back to a dash.
    /// </summary>
    public string TrailingDisplay => Num(_row.ForecastYearEnd);
    /// <summary>
    /// An excuse removes the danger colour but not the highlight itself. Good and danger can both
    /// be false, e.g. an excused highlighted row, or a row with no reported months.
    /// </summary>
    public bool MetricIsDanger => !Excused && _row.IsHighlighted;
    public bool MetricIsGood => _row.ReportedMonths > 0 && !_row.IsHighlighted;
    public double MetricSortValue => _row.AveragePerMonth;

    /// <summary>Excuse flags force neutral handling for the status marker (no danger for that row).</summary>
    private bool Excused => _row.SpecialConsideration || _row.LimitedCircumstances;

    public PioneerAnalysisStatus EffectiveStatus => _row.EffectiveStatus;
    public PioneerAnalysisStatus ComputedStatus => _row.ComputedStatus;
    public string StatusLabel => PioneerAnalysisStatusNaming.Label(_row.EffectiveStatus);
    public bool HasStatusOverride => _row.HasStatusOverride;
    /// <summary>
    /// Only one badge flag is true at a time because each compares the single effective status.
    /// </summary>
    public bool BadgeIsGood => _row.EffectiveStatus == PioneerAnalysisStatus.NaDobrejDrodze;
    public bool BadgeIsAvg => _row.EffectiveStatus == PioneerAnalysisStatus.PonizejSredniej;
    public bool BadgeIsBelow => _row.EffectiveStatus == PioneerAnalysisStatus.PonizejProguRocznego;
    public bool BadgeIsSpecial => _row.EffectiveStatus == PioneerAnalysisStatus.OkazanoSzczegolneWzgledy;
    public bool BadgeIsLimited => _row.EffectiveStatus == PioneerAnalysisStatus.OgraniczoneMozliwosci;
    /// <summary>
    /// Bar flags read the computed status while the badge flags read the effective one, so a manual
    /// override recolours the badge but never the progress bar.
    /// </summary>
    public bool BarIsGood => _row.ComputedStatus == PioneerAnalysisStatus.NaDobrejDrodze;
    public bool BarIsAvg => _row.ComputedStatus == PioneerAnalysisStatus.PonizejSredniej;
    public bool BarIsBelow => _row.ComputedStatus == PioneerAnalysisStatus.PonizejProguRocznego;

    /// Flag text alongside the name — the status badge + progress bar carry the verdict.
    public bool SpecialConsideration => _row.SpecialConsideration;
    public bool LimitedCircumstances => _row.LimitedCircumstances;
    public bool MarkerIsReview => _row.IsToConsider;
    /// <summary>
    /// A row that is both highlighted and to be considered shows the review marker, not the
    /// warning.
    /// </summary>
    public bool MarkerIsWarn => _row.IsHighlighted && !_row.IsToConsider;
    /// <summary>
    /// Marker precedence is warn, then review, then excused, so at most one marker flag is true and
    /// an excuse shows only on a row that is neither flagged nor under review.
    /// </summary>
    public bool MarkerIsExcused => !MarkerIsWarn && !MarkerIsReview && Excused;
    public bool HasMarker => MarkerIsWarn || MarkerIsReview || MarkerIsExcused;
    public string MarkerText
    {
        get
        {
            // Checks follow the marker precedence. When both excuse flags are set, the
            // limited-circumstances text wins over special consideration.
            if (MarkerIsWarn)
                return string.Format(Strings.PioneerAnalysisMarkerWarn, Num(_goals.MonthlyReference));
            if (MarkerIsReview)
                return Strings.PioneerAnalysisMarkerReview;
            if (_row.LimitedCircumstances)
                return Strings.PioneerAnalysisMarkerLimited;
            return _row.SpecialConsideration ? Strings.PioneerAnalysisMarkerSpecial : "";
        }
    }

    public string ContinuationTooltip =>
        string.Format(Strings.PioneerAnalysisContinuationThresholdTooltip,
            Num(_goals.ContinuationThreshold));

    public string FigGoalProgressLabel =>
        string.Format(Strings.PioneerAnalysisFigGoalProgress, Num(_goals.AnnualGoal));

    public string WarnHintText =>
        string.Format(Strings.PioneerAnalysisWarnHint, Num(_goals.MonthlyReference));

    /// Warn/review signal for the flagged-count chip.
    public bool IsFlaggedRow => MarkerIsWarn || MarkerIsReview;

    /// Forward-looking window: required monthly average for the months still unreported this
    /// service year, with the shortfall against it (negative ⇒ ahead of pace).
    public bool ShowForwardHint => _isForwardLooking && _row.UnreportedMonths > 0;
    /// <summary>
    /// Shows a dash unless the window is forward-looking and at least one month is still
    /// unreported.
    /// </summary>
    public string RequiredAverageDisplay =>
        ShowForwardHint ? Dec(_row.RequiredAveragePerRemainingMonth) : "—";
    public string AverageShortfallDisplay =>
        ShowForwardHint ? Dec(_row.AverageShortfall) : "—";
    /// Coloured only when truly behind pace — an ahead-of-pace (negative) shortfall reads as neutral.
    public bool HasAverageShortfall => ShowForwardHint && _row.AverageShortfall > 0;
    public string ForwardTargetTooltip => ShowForwardHint
        ? string.Format(Strings.PioneerAnalysisForwardTargetTooltip,
            Num(_row.WindowTargetHours), Num(_goals.AnnualGoal),
            Num(_row.ActivePioneerMonths), Num(_row.ThresholdSumYtd))
        : "";
    /// <summary>
    /// A zero shortfall counts as on pace, as does a negative one.
    /// </summary>
    public string ForwardHintText => !ShowForwardHint ? ""
        : _row.AverageShortfall > 0
            ? string.Format(Strings.PioneerAnalysisForwardShortfallFormat,
                Dec(_row.RequiredAveragePerRemainingMonth), Num(_row.UnreportedMonths),
                Dec(_row.AverageShortfall))
            : string.Format(Strings.PioneerAnalysisForwardOnPaceFormat,
                Dec(_row.RequiredAveragePerRemainingMonth), Num(_row.UnreportedMonths));

    /// The analysed span — anything other than the full year counts as a custom span.
    public string SpanLabel => _row.SpanLabel;
    /// <summary>
    /// An exact ordinal match against the full-year label. Any other text, empty included, counts
    /// as a custom span.
    /// </summary>
    public bool HasCustomSpan =>
        !string.Equals(_row.SpanLabel, "cały rok", StringComparison.Ordinal);
    public bool EndedBeforeReview => _row.EndedBeforeReview;
    /// Illness / vacation display: labels, month counts and marker texts with the day totals.
    public string IllnessLabel => _row.IllnessLabel;
    public int IllnessCount => _row.IllnessCount;
    public bool HasIllness => _row.IllnessCount > 0;
    public string IllnessMarkerText =>
        string.Format(CultureInfo.InvariantCulture, "choroba ({0} mies., {1}d)", _row.IllnessCount, _row.IllnessDaysTotal);
    public string VacationLabel => _row.VacationLabel;
    public int VacationCount => _row.VacationCount;
    public bool HasVacation => _row.VacationCount > 0;
    public string VacationMarkerText =>
        string.Format(CultureInfo.InvariantCulture, "urlop ({0} mies., {1}d)", _row.VacationCount, _row.VacationDaysTotal);

    /// <summary>The progress bar's fill: the threshold sum so far, capped at the pro-rated goal. The
    /// fill colour reads the computed status (good / below-average / below-threshold).</summary>
    public double ProgressValue => Math.Min(_row.ProratedGoal, _row.ThresholdSumYtd);
    public PioneerAnalysisStatus BarStatus => _row.ComputedStatus;

    public bool OverrideIsAuto => !_row.HasStatusOverride;
    /// <summary>
    /// The override flags are all false when there is no override, and OverrideIsAuto covers that
    /// case.
    /// </summary>
    public bool OverrideIsGood => _row.HasStatusOverride && _row.EffectiveStatus == PioneerAnalysisStatus.NaDobrejDrodze;
    public bool OverrideIsAvg => _row.HasStatusOverride && _row.EffectiveStatus == PioneerAnalysisStatus.PonizejSredniej;
    public bool OverrideIsBelow => _row.HasStatusOverride && _row.EffectiveStatus == PioneerAnalysisStatus.PonizejProguRocznego;

    /// Expanded detail. Defaults collapsed.
    [ObservableProperty] private bool _isExpanded;

    [ObservableProperty] private DateTime? _editHelpDate;
    [ObservableProperty] private string? _editHelpNotes;

    /// <summary>Whether a conversation has been recorded (drives the action-button highlight).</summary>
    public bool HasHelpNote => _row.HelpConversationDate != null || !string.IsNullOrWhiteSpace(_row.HelpConversationNotes);

    [RelayCommand] private void ToggleExpand() => IsExpanded = !IsExpanded;

    /// Opens the publisher's service report, keyed by the row key.
    [RelayCommand]
    private void OpenServiceReport()
    {
        // With no key, the command does nothing and shows no message.
        if (!string.IsNullOrEmpty(Key))
            _navigator.OpenServiceReportFor(Key);
    }

    /// <summary>
    /// The other flag is passed at its current value so that only one flag flips per toggle.
    /// </summary>
    [RelayCommand] private void ToggleSpecial() =>
        Mutate(() => _service.SetFlags(
            _serviceYear, PublisherId, !SpecialConsideration, LimitedCircumstances));

    [RelayCommand] private void ToggleLimited() =>
        Mutate(() => _service.SetFlags(
            _serviceYear, PublisherId, SpecialConsideration, !LimitedCircumstances));

    [RelayCommand] private void SetOverride(string? key)
    {
        // Any other key, null included, sends a null status to the service.
        PioneerAnalysisStatus? status = key switch
        {
            "good" => PioneerAnalysisStatus.NaDobrejDrodze,
            "avg" => PioneerAnalysisStatus.PonizejSredniej,
            "below" => PioneerAnalysisStatus.PonizejProguRocznego,
            _ => null
        };
        Mutate(() => _service.SetStatusOverride(_serviceYear, PublisherId, status));
    }

    [RelayCommand] private void SaveHelp() =>
        Mutate(() => _service.SetHelpConversation(_serviceYear, PublisherId, EditHelpDate, EditHelpNotes));

    [RelayCommand] private void ClearHelp()
    {
        // The edit fields are emptied before the save, so they stay empty even if the save fails.
        EditHelpDate = null;
        EditHelpNotes = null;
        Mutate(() => _service.SetHelpConversation(_serviceYear, PublisherId, null, null));
    }

    /// <summary>Runs a domain mutation and, on success, refreshes. Failures surface in the status
    /// bar.</summary>
    private void Mutate(Action act)
    {
        try
        {
            // The refresh runs only after the mutation returns. Any exception skips it, leaving
            // the row showing its old values.
            act();
            _refresh();
        }
        catch (PioneerAnalysisException ex)
        {
            // Domain exceptions show their own message. Anything else is wrapped in the row-save
            // error format.
            _status.Report(StatusSeverity.Error, ex.Message);
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, string.Format(Strings.PioneerAnalysisRowSaveErrorFormat, ex.Message));
        }
    }

    /// Number display, culture-invariant regardless of the user's locale.
    private static string Num(int value) => value.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// Rounds to one decimal place, so 7.96 becomes "8.0".
    /// </summary>
    private static string Dec(double value) => value.ToString("0.0", CultureInfo.InvariantCulture);
}
