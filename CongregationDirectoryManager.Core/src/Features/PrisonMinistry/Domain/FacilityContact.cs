namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>Inline contact for a facility (director / contact person): name, title,
/// phone and email, each optional.</summary>
public sealed record FacilityContact(string? Name, string? Title, string? Phone, string? Email)
{
    /// <summary>
    /// Shared instance with every field null; records compare by value, so an all-null contact
    /// equals it.
    /// </summary>
    public static FacilityContact Empty { get; } = new(null, null, null, null);
}
