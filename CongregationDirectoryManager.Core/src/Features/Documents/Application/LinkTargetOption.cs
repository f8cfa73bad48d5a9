using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>One entry of a person or facility picker; a null target is the "any" entry of a filter.</summary>
public sealed record LinkTargetOption(LinkTarget? Target, string DisplayName)
{
    public LinkTargetOption(LinkTarget target) : this(target, target.DisplayName)
    {
    }

    public override string ToString() => DisplayName;
}
