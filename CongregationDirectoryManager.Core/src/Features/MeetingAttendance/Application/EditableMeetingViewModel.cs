using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

/// <summary>
/// One row of the month's meeting grid. Each accepted edit is saved at once; a negative count is
/// refused by the setter, so the bound view shows it as invalid and nothing is saved.
/// </summary>
public sealed partial class EditableMeetingViewModel : ObservableObject
{
    private readonly IMeetingAttendanceService _service;
    private readonly IStatusReporter _status;
    private readonly int _year;
    private readonly Action _saved;
    private DateTime _savedDate;
    private int _savedId;
    private int? _onSite;
    private int? _online;

    public EditableMeetingViewModel(
        MeetingSlot slot, int year, IMeetingAttendanceService service, IStatusReporter status, Action saved)
    {
        ArgumentNullException.ThrowIfNull(slot);
        _service = service;
        _status = status;
        _year = year;
        _saved = saved;
        MeetingType = slot.MeetingType;
        _savedDate = slot.MeetingDate;
        _savedId = slot.Id;
        _sessionDate = slot.MeetingDate;
        _onSite = slot.IsRecorded ? slot.OnSiteCount : null;
        _online = slot.IsRecorded ? slot.OnlineCount : null;
        _isCancelled = slot.IsCancelled;
    }

    public MeetingType MeetingType { get; }

    /// <summary>The last save started by an edit, for callers that await it.</summary>
    public Task? LastSaveTask { get; private set; }

    [ObservableProperty]
    private DateTime? _sessionDate;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalAttendance))]
    private bool _isCancelled;

    public int? CurrentNumberOfOnSite
    {
        get => _onSite;
        set
        {
            if (SetCount(ref _onSite, value))
            {
                OnPropertyChanged(nameof(TotalAttendance));
                Save();
            }
        }
    }

    public int? CurrentNumberOfOnline
    {
        get => _online;
        set
        {
            if (SetCount(ref _online, value))
            {
                OnPropertyChanged(nameof(TotalAttendance));
                Save();
            }
        }
    }

    /// <summary>On-site plus online; null while neither is entered or the meeting is cancelled.</summary>
    public int? TotalAttendance => IsCancelled || (_onSite is null && _online is null)
        ? null
        : (_onSite ?? 0) + (_online ?? 0);

    private bool SetCount(ref int? field, int? value, [System.Runtime.CompilerServices.CallerMemberName] string? name = null)
    {
        if (value < 0)
        {
            throw new ArgumentOutOfRangeException(null, "Liczba obecnych nie może być ujemna.");
        }

        return SetProperty(ref field, value, name);
    }

    partial void OnIsCancelledChanged(bool value) => Save();

    partial void OnSessionDateChanged(DateTime? value)
    {
        if (value is { } date && date.Date != _savedDate.Date)
        {
            Save();
        }
    }

    private void Save() => LastSaveTask = SaveAsync();

    private async Task SaveAsync()
    {
        var date = (SessionDate ?? _savedDate).Date;
        try
        {
            var slot = await _service.UpsertMeetingAsync(new MeetingEditData(
                _year, date, MeetingType, _onSite ?? 0, _online ?? 0, IsCancelled));
            // A meeting moved to another date leaves its old row behind; it goes once the new one
            // is saved.
            if (_savedId > 0 && _savedId != slot.Id)
            {
                await _service.DeleteMeetingAsync(_savedId);
            }

            _savedId = slot.Id;
            _savedDate = slot.MeetingDate;
            _saved();
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
        }
    }
}
