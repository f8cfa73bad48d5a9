using global::System;

namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>What a linker resolved a hint to — persisted as a document link.</summary>
public sealed record LinkTarget(LinkTargetKind Kind, int Id, string DisplayName)
{
    /// <summary>The person-map key these links are stored under.</summary>
    public string PersonKey => Kind switch
    {
        LinkTargetKind.Publisher => "p:" + Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
        LinkTargetKind.Outsider => "o:" + Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
        LinkTargetKind.Facility => "f:" + Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
        _ => throw new InvalidOperationException($"Unknown link kind {Kind}.")
    };

    /// <summary>
    /// True exactly when PersonKey carries the "f:" prefix.
    /// </summary>
    public bool IsFacility => Kind == LinkTargetKind.Facility;

    /// <summary>
    /// These init-only flags sit outside the constructor, so set them with an initializer or
    /// with-expression; record equality still compares them.
    /// </summary>
    public bool IsMissing { get; init; }

    public bool IsInactive { get; init; }

    public bool IsTransferred { get; init; }
}
