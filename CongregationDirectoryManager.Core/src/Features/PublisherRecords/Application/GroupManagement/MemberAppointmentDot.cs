namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

/// <summary>The one appointment dot a group member row shows, by precedence.</summary>
public enum MemberAppointmentDot
{
    None,
    Elder,
    Servant,
    Pioneer,
}
