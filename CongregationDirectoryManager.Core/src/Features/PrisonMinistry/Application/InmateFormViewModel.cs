using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>
/// The facility a new or edited inmate belongs to, the inmate being edited (null to
/// add), and the facility's currently assigned conductors.
/// </summary>
public sealed record InmateFormContext(
    string FacilityName,
    int FacilityId,
    Inmate? Initial,
    IReadOnlyList<FacilityAssignment> Conductors);

/// <summary>One entry of the inmate form's main-conductor picker (assignment id → label).</summary>
public sealed record InmateConductorOption(int? AssignmentId, string Label);
