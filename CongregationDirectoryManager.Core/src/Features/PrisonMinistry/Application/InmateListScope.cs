namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>Which inmates the facility's inmate list shows: those still in the facility, those
/// released or transferred, or all.</summary>
public enum InmateListScope
{
    InFacility,
    Out,
    All,
}
