using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>
/// Editable projection of one publisher's S-21 month inside the dedicated Edit window (spec
/// ID 3.6): the mutable fields + per-month dirty + per-field validation. The read-only
/// columns (Miesiąc, Prawo jazdy, Pełny/Pomocniczy, Podpis, Zastępstwo, Uprawnienia,
/// Przywileje, Przydział) are intentionally NOT surfaced here.
///
/// There is no separate Save / Cancel affordance. Every change to a mutable field starts an
/// auto-commit through the supplied <see cref="IPublisherRepository"/>.
/// <see cref="AcceptBaseline"/> refreshes the dirty baseline without triggering a commit.
/// </summary>
public sealed partial class EditableMonthViewModel : ObservableObject, INotifyDataErrorInfo
{
    private const string ValidationMessageFormat
        = "Nieprawidłowa wartość: '{0}'. Podaj liczbę całkowitą lub pozostaw puste.";

    private const string DaysValidationMessageFormat
        = "Nieprawidłowa wartość: '{0}'. Podaj liczbę dni 1–31 lub pozostaw puste.";

    private const string SaveErrorFormat = "Błąd zapisu ({0}) — {1}";
    private const string RefreshWarningFormat = "Zapisano ({0}), ale odświeżenie nieudane — {1}";

    private readonly IPublisherRepository _repository;
    private readonly PublisherListRow _row;
    private readonly IStatusReporter _statusReporter;

    private string? _hoursTextError;
    private string? _bibleStudiesError;
    private string? _otherActivityHoursError;
    private string? _illnessDaysTextError;
    private string? _vacationDaysTextError;

    private ServiceParticipation _baselineParticipation;
    private string? _baselineBibleStudies;
    private bool _baselineAuxiliary;
    private string? _baselineIllnessDaysText;
    private string? _baselineVacationDaysText;
    private string? _baselineHoursText;
    private string? _baselineRemarks;
    private string? _baselineOtherActivityHours;
    private string? _baselineOtherActivityDescription;
    private bool _suspendAutoCommit;

    /// <summary>
    /// Hook for the host window's programmatic init / reset paths: while true, field changes
    /// do not trigger an auto-commit.
    /// </summary>
    internal bool SuspendAutoCommit { get; set; }

    /// <summary>
    /// The most recently fired auto-commit task. Replaced each time
    /// <see cref="FireAutoCommit"/> schedules a new write.
    /// </summary>
    internal Task? LastAutoCommitTask { get; private set; }

    /// <summary>
    /// Initialises the view model from the supplied publisher row and its already-loaded
    /// baseline month, which is used for both the initial bind and the initial dirty compare.
    /// </summary>
    public EditableMonthViewModel(
        IPublisherRepository repository,
        PublisherListRow row,
        IStatusReporter statusReporter,
        MonthlyRecord baseline)
    {
        ArgumentNullException.ThrowIfNull(repository);
        ArgumentNullException.ThrowIfNull(row);
        ArgumentNullException.ThrowIfNull(statusReporter);
        ArgumentNullException.ThrowIfNull(baseline);

        _repository = repository;
        _row = row;
        _statusReporter = statusReporter;

        // The key and month name are set before the fields so any handler that reads the ordinal
        // during the initial bind sees this month.
        ServiceMonthKey = baseline.ServiceMonthKey;
        MonthName = baseline.MonthName;
        // Applying the baseline assigns every observable field, which runs the change handlers.
        // Without this flag the constructor itself would start an auto-commit.
        _suspendAutoCommit = true;
        try
        {
            ApplyBaseline(baseline);
        }
        finally
        {
            _suspendAutoCommit = false;
        }
    }

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    /// <summary>
    /// Service month being edited; <see cref="MonthName"/> is taken from the same baseline.
    /// </summary>
    public ServiceMonth ServiceMonthKey { get; }

    public string MonthName { get; }

    [ObservableProperty]
    private ServiceParticipation _participation;

    [ObservableProperty]
    private string? _bibleStudies;

    [ObservableProperty]
    private bool _auxiliaryPioneer;

    [ObservableProperty]
    private string? _illnessDaysText;

    [ObservableProperty]
    private string? _vacationDaysText;

    private PioneerServicePeriod StoredPeriod => _row.Publisher.Details.StoredPioneerPeriod;

    /// <summary>
    /// Pioneer period the row's Publisher uses to classify months, so Hours/InnaSluzba
    /// editability tracks the same composition as the grid's disable rules — see 3.5.3.
    /// </summary>
    private PioneerServicePeriod EffectivePeriod => _row.Publisher.Details.EffectivePioneerPeriod;

    private int Ordinal => ServiceMonthOrdinal.ToOrdinal(ServiceMonthKey);

    /// <summary>Ordinal precedes <see cref="Bounds.Start"/> — publisher hadn't started yet.</summary>
    public bool IsBeforeServiceStart => Bounds.IsBeforeStart(Ordinal);

    /// <summary>Ordinal follows <see cref="Bounds.End"/> — publisher transferred away.</summary>
    public bool IsAfterTransfer => Bounds.IsAfterTransfer(Ordinal);

    /// <summary>Either outside-service flag is currently true.</summary>
    public bool IsOutsideService => IsBeforeServiceStart || IsAfterTransfer;

    /// <summary>
    /// Inverted outside-service flag — the editor's inner panel binds against this so all
    /// controls disable as a group when the month is outside Start..End.
    /// </summary>
    public bool IsEditable => !IsOutsideService;

    private ServiceBounds Bounds => _row.Publisher.Details.Bounds;

    /// <summary>
    /// Polish string shown on the editor when the selected month is outside
    /// [<see cref="Bounds.Start"/>..<see cref="Bounds.End"/>]. Returns <c>null</c> for
    /// in-range months.
    /// </summary>
    public string? RowReadOnlyTooltip
    {
        get
        {
            // Before-start is checked first, so a month that is both before start and after
            // transfer gets the before-start text.
            if (Bounds.Start is int earliest && IsBeforeServiceStart)
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.BeforeServiceStartTooltipFormat,
                    PioneerPeriodFormatting.MonthYearLabel(earliest, _row.Publisher.ActiveServiceYear));
            }

            if (!IsAfterTransfer)
            {
                return null;
            }

            // With no End or an End of -1, the whole-year transfer text is shown instead of a
            // month label.
            return Bounds.End is int latest and not -1
                ? string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.AfterTransferTooltipFormat,
                    PioneerPeriodFormatting.MonthYearLabel(latest, _row.Publisher.ActiveServiceYear))
                : Strings.AfterTransferWholeYearTooltip;
        }
    }

    /// <summary>
    /// Whether the month counts as a pioneer month for this publisher (spec 3.6).
    /// </summary>
    public bool IsPioneerMonth =>
        ServiceMonthGating.IsPioneerMonth(_row.IsFullTimeAppointed, EffectivePeriod, Ordinal);

    /// <summary>
    /// Editability depends on the pioneer month and the auxiliary toggle, so it is re-announced
    /// only when AuxiliaryPioneer changes.
    /// </summary>
    public bool HoursEditable =>
        IsEditable && ServiceMonthGating.HoursEditable(IsPioneerMonth, AuxiliaryPioneer);

    public bool InnaSluzbaEditable => IsEditable && ServiceMonthGating.InnaSluzbaEditable(IsPioneerMonth);

    public bool ChorobaApplicable =>
        IsEditable && ServiceMonthGating.ChorobaApplicable(IsPioneerMonth, AuxiliaryPioneer);

    /// <summary>
    /// Vacation uses the same gating rule as illness.
    /// </summary>
    public bool UrlopApplicable =>
        IsEditable && ServiceMonthGating.ChorobaApplicable(IsPioneerMonth, AuxiliaryPioneer);

    /// <summary>
    /// The PP control shows only in editable months that are not pioneer months.
    /// </summary>
    public bool PpVisible => IsEditable && !IsPioneerMonth;

    /// <summary>
    /// Read-only composed Uwagi text for the editor's "Wygenerowane uwagi" box; recomputes
    /// whenever one of its input fields changes.
    /// </summary>
    public string? AutoComment
    {
        get
        {
            // Text that fails to parse contributes null, so an invalid entry is left out of the
            // remark instead of blocking it.
            TryParseInteger(OtherActivityHours, out var oaHours);
            TryParseDays(IllnessDaysText, out var ill);
            TryParseDays(VacationDaysText, out var vac);

            // The remark uses the stored pioneer period, while the editability rules use the
            // effective period.
            return MonthAutoComment.Build(
                StoredPeriod,
                Ordinal,
                oaHours,
                OtherActivityDescription,
                ill,
                vac);
        }
    }

    [ObservableProperty]
    private string? _hoursText;

    [ObservableProperty]
    private string? _otherActivityHours;

    [ObservableProperty]
    private string? _otherActivityDescription;

    /// <summary>
    /// Single-line persistent free-text Uwagi, saved through the auto-commit path when it
    /// changes.
    /// </summary>
    [ObservableProperty]
    private string? _remarks;

    /// <summary>
    /// True when the current in-editor values differ from the last accepted baseline.
    /// </summary>
    [ObservableProperty]
    public partial bool IsDirty { get; private set; }

    [ObservableProperty]
    public partial bool IsBusy { get; private set; }

    /// <summary>True when any field currently has a validation error.</summary>
    public bool HasErrors => _hoursTextError is not null
        || _bibleStudiesError is not null
        || _otherActivityHoursError is not null
        || _illnessDaysTextError is not null
        || _vacationDaysTextError is not null;

    /// <summary>
    /// A null, empty or unknown property name gets an empty sequence, because there are no
    /// object-level errors.
    /// </summary>
    public IEnumerable GetErrors(string? propertyName) => propertyName switch
    {
        nameof(HoursText) when _hoursTextError is not null => new[] { _hoursTextError },
        nameof(BibleStudies) when _bibleStudiesError is not null => new[] { _bibleStudiesError },
        nameof(OtherActivityHours) when _otherActivityHoursError is not null => new[] { _otherActivityHoursError },
        nameof(IllnessDaysText) when _illnessDaysTextError is not null => new[] { _illnessDaysTextError },
        nameof(VacationDaysText) when _vacationDaysTextError is not null => new[] { _vacationDaysTextError },
        _ => Array.Empty<string>(),
    };

    /// <summary>
    /// Sets the participation dropdown to "Aktywność" when a positive hours value has been
    /// entered and the month is not yet marked as participated.
    /// </summary>
    private void ApplyHoursAutoTick()
    {
        // An already participated month, text that does not parse, a blank field or zero hours all
        // leave Participation unchanged. Setting it runs OnParticipationChanged, which can
        // auto-commit.
        if (Participation == ServiceParticipation.Participated) return;
        if (!TryParseInteger(HoursText, out var hoursValue)) return;
        if (hoursValue is null || hoursValue.Value <= 0) return;

        Participation = ServiceParticipation.Participated;
    }

    /// <summary>
    /// Forces per-field validation feedback for every numeric field and reports whether all
    /// of them are valid.
    /// </summary>
    private bool ValidateAllFields()
    {
        // All five fields are parsed before any error is reported, so every invalid field gets
        // feedback instead of stopping at the first failure.
        var hoursOk = TryParseInteger(HoursText, out _);
        var biblesOk = TryParseInteger(BibleStudies, out _);
        var otherOk = TryParseInteger(OtherActivityHours, out _);
        var illOk = TryParseDays(IllnessDaysText, out _);
        var vacOk = TryParseDays(VacationDaysText, out _);

        if (!hoursOk)
            SetError(nameof(HoursText), string.Format(CultureInfo.InvariantCulture, ValidationMessageFormat, HoursText));
        else
            ClearError(nameof(HoursText));

        if (!biblesOk)
            SetError(nameof(BibleStudies), string.Format(CultureInfo.InvariantCulture, ValidationMessageFormat, BibleStudies));
        else
            ClearError(nameof(BibleStudies));

        if (!otherOk)
            SetError(nameof(OtherActivityHours), string.Format(CultureInfo.InvariantCulture, ValidationMessageFormat, OtherActivityHours));
        else
            ClearError(nameof(OtherActivityHours));

        if (!illOk)
            SetError(nameof(IllnessDaysText), string.Format(CultureInfo.InvariantCulture, DaysValidationMessageFormat, IllnessDaysText));
        else
            ClearError(nameof(IllnessDaysText));

        if (!vacOk)
            SetError(nameof(VacationDaysText), string.Format(CultureInfo.InvariantCulture, DaysValidationMessageFormat, VacationDaysText));
        else
            ClearError(nameof(VacationDaysText));

        return hoursOk && biblesOk && otherOk && illOk && vacOk;
    }

    private static bool TryParseInteger(string? text, out int? value)
    {
        var trimmed = (text ?? "").Trim();
        if (trimmed.Length == 0) { value = null; return true; }

        // NumberStyles.None rejects any sign, inner whitespace and group separators after the
        // trim. For example, " 12 " gives 12, while "+3", "-3" and "1 000" fail. A value above
        // int.MaxValue also fails. Empty or whitespace-only text counts as valid and yields null.
        if (int.TryParse(
            trimmed,
            NumberStyles.None,
            CultureInfo.InvariantCulture,
            out var parsed)
            && parsed >= 0)
        {
            value = parsed;
            return true;
        }

        value = null;
        return false;
    }

    /// <summary>
    /// Parses the IllnessDaysText / VacationDaysText widget content into a nullable day
    /// count via <see cref="DayCountText"/>.
    /// </summary>
    private static bool TryParseDays(string? text, out int? value) =>
        DayCountText.TryParse(text, out value);

    /// <summary>
    /// Whitespace-only text is treated as absent. Other text keeps its surrounding spaces.
    /// </summary>
    private static string? NormaliseStringField(string? text) =>
        string.IsNullOrWhiteSpace(text) ? null : text;

    private static MonthlyRecord? TryFindMonth(Publisher refreshed, ServiceMonth key)
    {
        // Returns the first month with a matching key, or null when the refreshed publisher has
        // none.
        foreach (var month in refreshed.Details.Months)
        {
            if (month.ServiceMonthKey == key) return month;
        }
        return null;
    }

    private void RecomputeDirty()
    {
        // Ordinal string compare: any difference in whitespace or form, such as "5" against "05",
        // counts as dirty even when the parsed value is equal.
        IsDirty = Participation != _baselineParticipation
            || !string.Equals(BibleStudies, _baselineBibleStudies, StringComparison.Ordinal)
            || AuxiliaryPioneer != _baselineAuxiliary
            || !string.Equals(IllnessDaysText, _baselineIllnessDaysText, StringComparison.Ordinal)
            || !string.Equals(VacationDaysText, _baselineVacationDaysText, StringComparison.Ordinal)
            || !string.Equals(HoursText, _baselineHoursText, StringComparison.Ordinal)
            || !string.Equals(Remarks, _baselineRemarks, StringComparison.Ordinal)
            || !string.Equals(OtherActivityHours, _baselineOtherActivityHours, StringComparison.Ordinal)
            || !string.Equals(OtherActivityDescription, _baselineOtherActivityDescription, StringComparison.Ordinal);
    }

    private void SetError(string propertyName, string message)
    {
        switch (propertyName)
        {
            case nameof(HoursText):
                // Setting the same message again returns early, so no duplicate ErrorsChanged is
                // raised. Unknown property names are ignored.
                if (string.Equals(_hoursTextError, message, StringComparison.Ordinal)) return;
                _hoursTextError = message;
                break;
            case nameof(BibleStudies):
                if (string.Equals(_bibleStudiesError, message, StringComparison.Ordinal)) return;
                _bibleStudiesError = message;
                break;
            case nameof(OtherActivityHours):
                if (string.Equals(_otherActivityHoursError, message, StringComparison.Ordinal)) return;
                _otherActivityHoursError = message;
                break;
            case nameof(IllnessDaysText):
                if (string.Equals(_illnessDaysTextError, message, StringComparison.Ordinal)) return;
                _illnessDaysTextError = message;
                break;
            case nameof(VacationDaysText):
                if (string.Equals(_vacationDaysTextError, message, StringComparison.Ordinal)) return;
                _vacationDaysTextError = message;
                break;
            default:
                return;
        }

        // HasErrors is re-announced before ErrorsChanged so listeners that read it on the event
        // see the new state.
        OnPropertyChanged(nameof(HasErrors));
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }

    private void ClearError(string propertyName)
    {
        switch (propertyName)
        {
            case nameof(HoursText):
                // Clearing an already clear field raises nothing.
                if (_hoursTextError is null) return;
                _hoursTextError = null;
                break;
            case nameof(BibleStudies):
                if (_bibleStudiesError is null) return;
                _bibleStudiesError = null;
                break;
            case nameof(OtherActivityHours):
                if (_otherActivityHoursError is null) return;
                _otherActivityHoursError = null;
                break;
            case nameof(IllnessDaysText):
                if (_illnessDaysTextError is null) return;
                _illnessDaysTextError = null;
                break;
            case nameof(VacationDaysText):
                if (_vacationDaysTextError is null) return;
                _vacationDaysTextError = null;
                break;
            default:
                return;
        }

        OnPropertyChanged(nameof(HasErrors));
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Sets the month's participation to the chosen value.
    /// </summary>
    [RelayCommand]
    private void SetParticipation(ServiceParticipation value)
    {
        Participation = value;
    }

    /// <summary>
    /// Participation does not feed any editability rule, so only dirty state and auto-commit follow
    /// it.
    /// </summary>
    partial void OnParticipationChanged(ServiceParticipation value)
    {
        RecomputeDirty();
        // Auto-commit fires only when both the internal flag (set while a baseline is applied) and
        // the host's SuspendAutoCommit are false. Every field handler repeats this guard, so a new
        // mutable field must repeat it too.
        if (!_suspendAutoCommit && !SuspendAutoCommit) FireAutoCommit();
    }

    partial void OnBibleStudiesChanged(string? value)
    {
        RecomputeDirty();
        // Change handlers only clear an error once the text parses. They never raise one, so an
        // error stays hidden until ValidateAllFields runs.
        if (TryParseInteger(value, out _))
        {
            if (_bibleStudiesError is not null) ClearError(nameof(BibleStudies));
        }
        if (!_suspendAutoCommit && !SuspendAutoCommit) FireAutoCommit();
    }

    partial void OnAuxiliaryPioneerChanged(bool value)
    {
        // Pomocniczy gates Hours / Choroba / Urlop, so their availability is re-announced
        // whenever the toggle flips.
        OnPropertyChanged(nameof(HoursEditable));
        OnPropertyChanged(nameof(ChorobaApplicable));
        OnPropertyChanged(nameof(UrlopApplicable));
        RecomputeDirty();
        if (!_suspendAutoCommit && !SuspendAutoCommit) FireAutoCommit();
    }

    partial void OnIllnessDaysTextChanged(string? value)
    {
        // AutoComment reads illness, vacation and other-activity fields, so only their handlers
        // raise its change.
        OnPropertyChanged(nameof(AutoComment));
        RecomputeDirty();
        if (TryParseDays(value, out _))
        {
            if (_illnessDaysTextError is not null) ClearError(nameof(IllnessDaysText));
        }
        if (!_suspendAutoCommit && !SuspendAutoCommit) FireAutoCommit();
    }

    partial void OnVacationDaysTextChanged(string? value)
    {
        OnPropertyChanged(nameof(AutoComment));
        RecomputeDirty();
        if (TryParseDays(value, out _))
        {
            if (_vacationDaysTextError is not null) ClearError(nameof(VacationDaysText));
        }
        if (!_suspendAutoCommit && !SuspendAutoCommit) FireAutoCommit();
    }

    partial void OnHoursTextChanged(string? value)
    {
        // Hours are not part of AutoComment, so no remark change is raised here.
        RecomputeDirty();
        if (TryParseInteger(value, out _))
        {
            if (_hoursTextError is not null) ClearError(nameof(HoursText));
        }
        if (!_suspendAutoCommit && !SuspendAutoCommit)
        {
            ApplyHoursAutoTick();
            FireAutoCommit();
        }
    }

    partial void OnOtherActivityHoursChanged(string? value)
    {
        OnPropertyChanged(nameof(AutoComment));
        RecomputeDirty();
        if (TryParseInteger(value, out _))
        {
            if (_otherActivityHoursError is not null) ClearError(nameof(OtherActivityHours));
        }
        if (!_suspendAutoCommit && !SuspendAutoCommit) FireAutoCommit();
    }

    partial void OnOtherActivityDescriptionChanged(string? value)
    {
        OnPropertyChanged(nameof(AutoComment));
        RecomputeDirty();
        if (!_suspendAutoCommit && !SuspendAutoCommit) FireAutoCommit();
    }

    partial void OnRemarksChanged(string? value)
    {
        RecomputeDirty();
        if (!_suspendAutoCommit && !SuspendAutoCommit) FireAutoCommit();
    }

    // ---- Auto-save (3.6) -------------------------------------------------------------------

    private void FireAutoCommit() => LastAutoCommitTask = SafeCommitAsync();

    /// <summary>Saves the month now (the row's commit command), the same way an edit does.</summary>
    public Task CommitAsync() => SafeCommitAsync();

    /// <summary>
    /// Validates every field and, when all parse, writes the month through the repository, one
    /// save at a time per row, then reloads the publisher so the row and the yearly totals follow.
    /// A failure is reported on the status line; it never escapes.
    /// </summary>
    private async Task SafeCommitAsync()
    {
        if (!ValidateAllFields()) return;

        MonthEditData data = BuildEditData();
        string key = _row.Publisher.Key;
        await _row.SaveLock.WaitAsync();
        IsBusy = true;
        try
        {
            try
            {
                await Task.Run(() => _repository.SaveMonth(key, data));
            }
            catch (Exception ex)
            {
                _statusReporter.Report(StatusSeverity.Error,
                    string.Format(CultureInfo.CurrentCulture, SaveErrorFormat, MonthName, ex.Message));
                return;
            }

            AcceptBaselineFromCurrentValues();
            try
            {
                Publisher refreshed = await Task.Run(() => _repository.Reload(key));
                _row.ReplacePublisher(refreshed, ServiceMonthKey);
            }
            catch (Exception ex)
            {
                _statusReporter.Report(StatusSeverity.Warning,
                    string.Format(CultureInfo.CurrentCulture, RefreshWarningFormat, MonthName, ex.Message));
            }
        }
        finally
        {
            IsBusy = false;
            _row.SaveLock.Release();
        }
    }

    /// <summary>
    /// Refreshes the dirty baseline from the supplied month without triggering an
    /// auto-commit.
    /// </summary>
    internal void AcceptBaseline(MonthlyRecord refreshed)
    {
        ArgumentNullException.ThrowIfNull(refreshed);

        // Same guard as in the constructor: replaying the refreshed values must not write them
        // back.
        _suspendAutoCommit = true;
        try
        {
            ApplyBaseline(refreshed);
        }
        finally
        {
            _suspendAutoCommit = false;
        }
    }

    /// <summary>
    /// Re-announces what this month reads from the row's publisher (service bounds, pioneer
    /// period, appointments) after the row takes a reloaded publisher with the same months.
    /// </summary>
    internal void RaisePublisherChanged()
    {
        foreach (var name in new[]
                 {
                     nameof(IsBeforeServiceStart), nameof(IsAfterTransfer), nameof(IsOutsideService), nameof(IsEditable),
                     nameof(RowReadOnlyTooltip), nameof(IsPioneerMonth), nameof(HoursEditable), nameof(InnaSluzbaEditable),
                     nameof(ChorobaApplicable), nameof(UrlopApplicable), nameof(PpVisible), nameof(AutoComment),
                 })
        {
            OnPropertyChanged(name);
        }
    }

    /// <summary>
    /// Pushes the supplied baseline's values into the per-field observable state, captures
    /// the corresponding "for-compare" snapshots, clears all field errors and forces the
    /// dirty flag to false.
    /// </summary>
    private void ApplyBaseline(MonthlyRecord baseline)
    {
        // Fields are pushed before the snapshots are taken. Each push runs its change handler
        // against the old baseline, so the dirty flag is wrong in between and is forced to false
        // at the end.
        Participation = baseline.Participation;
        BibleStudies = baseline.BibleStudies;
        AuxiliaryPioneer = baseline.AuxiliaryPioneer;
        IllnessDaysText = baseline.IllnessDays?.ToString(CultureInfo.InvariantCulture);
        VacationDaysText = baseline.VacationDays?.ToString(CultureInfo.InvariantCulture);
        HoursText = baseline.Hours?.ToString(CultureInfo.InvariantCulture);
        Remarks = baseline.Remarks;
        OtherActivityHours = baseline.OtherActivityHours?.ToString(CultureInfo.InvariantCulture);
        OtherActivityDescription = baseline.OtherActivityDescription;

        // Snapshots are read back from the properties rather than the record, so they hold the
        // exact invariant-culture strings now in the editor and the next dirty compare matches.
        _baselineParticipation = Participation;
        _baselineBibleStudies = BibleStudies;
        _baselineAuxiliary = AuxiliaryPioneer;
        _baselineIllnessDaysText = IllnessDaysText;
        _baselineVacationDaysText = VacationDaysText;
        _baselineHoursText = HoursText;
        _baselineRemarks = Remarks;
        _baselineOtherActivityHours = OtherActivityHours;
        _baselineOtherActivityDescription = OtherActivityDescription;

        ClearError(nameof(HoursText));
        ClearError(nameof(BibleStudies));
        ClearError(nameof(OtherActivityHours));
        ClearError(nameof(IllnessDaysText));
        ClearError(nameof(VacationDaysText));

        IsDirty = false;
    }

    /// <summary>
    /// Refreshes only the dirty-compare baseline from the values currently in the editor —
    /// no error clearing, no field pushing.
    /// </summary>
    private void AcceptBaselineFromCurrentValues()
    {
        // Only the compare snapshots change. No field is assigned, so no change handler and no
        // auto-commit runs.
        _baselineParticipation = Participation;
        _baselineBibleStudies = BibleStudies;
        _baselineAuxiliary = AuxiliaryPioneer;
        _baselineIllnessDaysText = IllnessDaysText;
        _baselineVacationDaysText = VacationDaysText;
        _baselineHoursText = HoursText;
        _baselineRemarks = Remarks;
        _baselineOtherActivityHours = OtherActivityHours;
        _baselineOtherActivityDescription = OtherActivityDescription;
        IsDirty = false;
    }

    private MonthEditData BuildEditData()
    {
        // Parse results are used without checking success. Text that does not parse is written as
        // null, the same as an empty field.
        TryParseInteger(HoursText, out var hoursValue);
        TryParseInteger(OtherActivityHours, out var otherHoursValue);
        TryParseDays(IllnessDaysText, out var ill);
        TryParseDays(VacationDaysText, out var vac);

        // Blank or whitespace-only strings are stored as null. This is different from the dirty
        // compare, which treats "12" and "12 " as different.
        return new MonthEditData(
            _row.Publisher.ActiveServiceYear,
            ServiceMonthKey,
            Participation,
            NormaliseStringField(BibleStudies),
            AuxiliaryPioneer,
            hoursValue,
            NormaliseStringField(Remarks),
            otherHoursValue,
            NormaliseStringField(OtherActivityDescription),
            ill,
            vac);
    }
}
