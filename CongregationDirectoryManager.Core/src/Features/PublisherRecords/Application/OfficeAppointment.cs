namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>The office part of a publisher's appointments; at most one applies.</summary>
public enum OfficeAppointment
{
    None,
    Elder,
    MinisterialServant,
}
