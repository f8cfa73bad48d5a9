/*
 * Edits one meeting type's meeting count and total attendance for a single service month as text,
 * and saves on every change. Each field change checks the text against the last saved baseline
 * and, if it differs, starts a save that parses both fields. The save deletes the month's override
 * when both are blank and otherwise upserts it, then moves the baseline. Invalid input and service
 * errors go to the status reporter instead of being thrown. AverageDisplay is recomputed from the
 * current text whenever either field changes.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

public sealed partial class ManualMeetingTotalsViewModel : ObservableObject
{
    private readonly IMeetingAttendanceService _service;
    private readonly IStatusReporter _statusReporter;
    private readonly int _year;
    private readonly int _serviceMonthOrdinal;
    /// <summary>
    /// Text last known to be saved. It is only replaced after a successful save, so a failed save
    /// leaves the fields dirty and the next edit retries.
    /// </summary>
    private string _baselineCount;
    private string _baselineTotal;
    private bool _suspendAutoCommit;

    public ManualMeetingTotalsViewModel(
        IMeetingAttendanceService service,
        IStatusReporter statusReporter,
        int year,
        int serviceMonthOrdinal,
        MeetingType meetingType,
        MeetingTypeSummary current)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(statusReporter);
        ArgumentNullException.ThrowIfNull(current);

        _service = service;
        _statusReporter = statusReporter;
        _year = year;
        _serviceMonthOrdinal = serviceMonthOrdinal;
        MeetingType = meetingType;
        Title = meetingType == MeetingType.Midweek ? "Zebranie w tygodniu" : "Zebranie w weekend";

        // The assignments below raise the change callbacks, and this flag stops them from saving
        // the values just loaded.
        _suspendAutoCommit = true;
        try
        {
            CountText = current.HasData ? current.NumberOfMeetings.ToString(CultureInfo.InvariantCulture) : "";
            TotalText = current.HasData ? current.TotalAttendance.ToString(CultureInfo.InvariantCulture) : "";
            // Baselines equal the loaded text, so a fresh instance is not dirty.
            _baselineCount = CountText;
            _baselineTotal = TotalText;
        }
        finally
        {
            _suspendAutoCommit = false;
        }
    }

    public MeetingType MeetingType { get; }

    public string Title { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AverageDisplay))]
    private string countText;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AverageDisplay))]
    private string totalText;

    partial void OnCountTextChanged(string value) => OnFieldChanged();
    partial void OnTotalTextChanged(string value) => OnFieldChanged();

    public string AverageDisplay
    {
        get
        {
            TryParseCount(CountText, out var meetings);
            TryParseCount(TotalText, out var total);
            // Blank, invalid or zero meeting counts show a dash, which also avoids dividing by
            // zero; an invalid total counts as 0.
            if (meetings is null || meetings.Value <= 0)
            {
                return "—";
            }

            // For example, 4 meetings and total 250 give 62.5, which rounds away from zero to 63.
            var avg = (int)Math.Round((double)(total ?? 0) / meetings.Value, MidpointRounding.AwayFromZero);
            return avg.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Either this flag or the constructor's flag blocks saving.
    /// </summary>
    internal bool SuspendAutoCommit { get; set; }

    /// <summary>
    /// The save is started without awaiting, so this lets callers await the most recent one.
    /// </summary>
    internal Task? LastAutoCommitTask { get; private set; }

    private void OnFieldChanged()
    {
        if (_suspendAutoCommit || SuspendAutoCommit)
        {
            return;
        }

        if (!IsDirty())
        {
            return;
        }

        LastAutoCommitTask = SafeCommitAsync();
    }

    /// <summary>
    /// Saves the pair as the month's override (both blank deletes it). Invalid text is not saved;
    /// failures go to the status bar.
    /// </summary>
    private async Task SafeCommitAsync()
    {
        if (!TryParseCount(CountText, out var count) || !TryParseCount(TotalText, out var total))
        {
            // Nothing is saved and the baseline stays, so the fields remain dirty.
            _statusReporter.Report(StatusSeverity.Warning, "Wpisz liczbę całkowitą nie mniejszą niż 0.");
            return;
        }

        // The text is captured before awaiting, so the baseline records exactly what was sent even
        // if the fields change during the save.
        string committedCount = CountText, committedTotal = TotalText;
        try
        {
            if (count is null && total is null)
            {
                await _service.DeleteMonthlyOverrideAsync(_year, MeetingType, _serviceMonthOrdinal);
            }
            else
            {
                // With one field blank, that value is stored as 0; for example, count "4" and
                // total "" save (4, 0).
                await _service.UpsertMonthlyOverrideAsync(new MonthlyOverrideEditData(
                    _year, MeetingType, _serviceMonthOrdinal, count ?? 0, total ?? 0));
            }

            _baselineCount = committedCount;
            _baselineTotal = committedTotal;
        }
        catch (Exception ex)
        {
            _statusReporter.Report(StatusSeverity.Error, ex.Message);
        }
    }

    private bool IsDirty()
    {
        return !string.Equals(CountText, _baselineCount, StringComparison.Ordinal)
               || !string.Equals(TotalText, _baselineTotal, StringComparison.Ordinal);
    }

    /// <summary>
    /// Blank or whitespace-only text succeeds with null. NumberStyles.None rejects signs and
    /// separators, so "-1" and "1,000" fail, as do values above int.MaxValue.
    /// </summary>
    private static bool TryParseCount(string? text, out int? value)
    {
        var trimmed = (text ?? "").Trim();
        if (trimmed.Length == 0)
        {
            value = null;
            return true;
        }

        if (int.TryParse(trimmed, NumberStyles.None, CultureInfo.InvariantCulture, out var parsed)
            && parsed >= 0)
        {
            value = parsed;
            return true;
        }

        value = null;
        return false;
    }
}
