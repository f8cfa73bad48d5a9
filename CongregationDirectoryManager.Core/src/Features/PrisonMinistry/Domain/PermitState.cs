namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>The traffic light of a permit's expiry date; see <see cref="PermitStatus"/>.</summary>
public enum PermitState
{
    None,
    Valid,
    Expiring,
    Expired,
}
