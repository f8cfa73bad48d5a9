using System;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Static matcher for type-to-confirm phrases.
///
/// Exact, case-sensitive comparison. Trims whitespace on both sides so the
/// user doesn't need to be picky about trailing spaces.
/// </summary>
internal static class TypeToConfirmMatcher
{
    public static bool IsExactMatch(string input, string expected)
    {
        // A null, empty or whitespace-only phrase throws instead of returning false, so a
        // misconfigured dialog can never be confirmed.
        ArgumentException.ThrowIfNullOrWhiteSpace(expected);

        if (string.IsNullOrWhiteSpace(input))
            return false;

        // Ordinal means "Delete" does not match "delete".
        return string.Equals(input.Trim(), expected.Trim(), StringComparison.Ordinal);
    }
}
