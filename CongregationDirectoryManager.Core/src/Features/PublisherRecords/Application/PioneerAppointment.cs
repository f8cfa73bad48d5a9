namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>The pioneer part of a publisher's appointments; at most one applies.</summary>
public enum PioneerAppointment
{
    None,
    RegularPioneer,
    SpecialPioneer,
    FieldMissionary,
}
