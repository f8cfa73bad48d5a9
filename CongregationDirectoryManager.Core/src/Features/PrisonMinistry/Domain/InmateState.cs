namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>
/// Whether an inmate is still in the facility. Still in the facility is one state under several
/// names: Active (counted), InStudy (can have a study), No (nothing happened, so no state date).
/// </summary>
public enum InmateState
{
    InFacility,
    Released,
    Transferred,
    Active = InFacility,
    InStudy = InFacility,
    No = InFacility,
}
