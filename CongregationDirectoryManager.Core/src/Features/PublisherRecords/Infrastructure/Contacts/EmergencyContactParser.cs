using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Reads an emergency-contact cell ("Anna Nowak +48 600 100 200"): the name runs up to the first
/// digit or plus sign, the phone number from there. Several contacts are separated by semicolons.
/// </summary>
public static class EmergencyContactParser
{
    /// <summary>The first contact of the cell, or null when the cell is blank.</summary>
    public static EmergencyContact? Parse(string? text) => ParseAll(text).FirstOrDefault();

    public static IReadOnlyList<EmergencyContact> ParseAll(string? text) =>
        (text ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(part =>
            {
                var at = part.IndexOfAny("+0123456789".ToCharArray());
                return at < 0 ? new EmergencyContact(part, "") : new EmergencyContact(part[..at].Trim(), part[at..].Trim());
            })
            .ToList();
}
