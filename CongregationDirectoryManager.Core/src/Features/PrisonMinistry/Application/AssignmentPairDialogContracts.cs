using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>Input for the assignment edit dialog: the facility name, the initial
/// assignment, every congregation publisher option, the existing external
/// publishers, and the name of the current coordinator.</summary>
public sealed record AssignmentFormContext(
    string FacilityName,
    FacilityAssignment? Initial,
    IReadOnlyList<CongregationPublisherOption> CongregationPublishers,
    IReadOnlyList<ExternalPublisher> ExternalPublishers,
    string? CurrentCoordinatorName);

/// <summary>What the dialog returns: the chosen pair — either a congregation
/// publisher or an external publisher (the picked one, or a newly typed one to
/// create first) — plus the permit date and the coordinator flag.</summary>
public sealed record AssignmentFormResult(
    int? PublisherId,
    int? ExternalPublisherId,
    ExternalPublisher? NewExternalPublisher,
    DateOnly? PermitValidUntil,
    bool IsCoordinator);
