namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// A month's participation on the S-21 card, stored as an int (the values must stay stable).
/// No activity recorded is one state under several names: the empty month (<see cref="None"/>),
/// the report panel's "no data" segment, an unticked form box.
/// </summary>
public enum ServiceParticipation
{
    None = 0,
    Participated = 1,
    NotSubmitted = 2,
    Absent = None,
    NotParticipated = None,
    NotRecorded = None,
}
