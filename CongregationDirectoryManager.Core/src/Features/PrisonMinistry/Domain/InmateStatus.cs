namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>An inmate's spiritual progress, as counted on the facility card.</summary>
public enum InmateStatus
{
    Interested,
    Publisher,
    Baptized,
}
