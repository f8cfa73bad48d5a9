using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Creates the stable hash that ties a later person-page download back to the same
/// publisher record.</summary>
public static class PublisherIdentity
{
    /// <summary>
    /// Unit Separator (U+001F), the ASCII control character reserved for separating fields —
    /// it cannot normally occur inside a person's name, a date, or any of this data's other
    /// values, which is what keeps <see cref="ComputeHash(string, string, string)"/>'s composite
    /// string unambiguous.
    /// </summary>
    private const char FieldSeparator = '\u001F';

    public static string ComputeHash(string personName, string dateOfBirth, string dateOfBaptism)
    {
        ReadOnlySpan<string> fields =
        [
            Normalize(personName),
            Normalize(dateOfBirth),
            Normalize(dateOfBaptism),
        ];

        var composite = string.Join(FieldSeparator, fields);
        // Any change to normalisation, separator, encoding or hex case alters every hash, so
        // stored records stop matching new downloads.
        return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(composite)));
    }

    public static string ComputeHash(PublisherDetails details)
    {
        ArgumentNullException.ThrowIfNull(details);

        return ComputeHash(details.PersonName, details.DateOfBirth, details.DateOfBaptism);
    }

    /// <summary>
    /// Moves the leading given name to the end and upper-cases everything else, so the same
    /// person stays the same person across upstream name-casing or first/last-order changes.
    /// </summary>
    public static string NormalisePersonNameForStorage(string raw)
    {
        ArgumentNullException.ThrowIfNull(raw);
        var trimmed = raw.Trim();
        var tokens = trimmed.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // One-token names are only upper-cased; otherwise "Ann Lee Ray" becomes "LEE RAY ANN".
        if (tokens.Length < 2)
            return trimmed.ToUpperInvariant();
        var firstName = tokens[0];
        var rest = string.Join(' ', tokens, 1, tokens.Length - 1);
        return ($"{rest} {firstName}").ToUpperInvariant();
    }

    internal static string Normalize(string value)
    {
        // Null, empty and whitespace-only values all become empty, so a missing date hashes the
        // same as a blank one.
        if (string.IsNullOrWhiteSpace(value))
            return "";
        var folded = DiacriticFolding.Fold(value);
        // A null separator array splits on any whitespace, so tabs and repeated spaces collapse to
        // one space.
        var tokens = folded.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        return string.Join(' ', tokens);
    }
}
