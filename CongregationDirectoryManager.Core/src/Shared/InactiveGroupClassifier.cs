using System;

namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// "Inactive group" (nieczynn*) classification. An inactive group is a folder named
/// <c>Nieczynni</c> in the publisher's group path.
/// </summary>
public static class InactiveGroupClassifier {
    /// Canonical folder name AND the segment the census report uses for "Nieczynni".
    public const string FolderName = "Nieczynni";
    /// <summary>
    /// Matches FolderName today; the classifier compares against this constant, so changing only
    /// FolderName leaves detection unchanged.
    /// </summary>
    private const string InactiveGroupSegment = "Nieczynni";

    private static readonly char[] GroupSeparators = { '/', '\\' };

    /// <summary>
    /// True when any folder named Nieczynni appears anywhere in the path. Case- and
    /// surrounding-whitespace-insensitive, accepting both separators.
    /// </summary>
    public static bool IsInactive(string relativeGroupPath) {
        if (relativeGroupPath is null) {
            throw new ArgumentNullException(nameof(relativeGroupPath));
        }

        // Empty segments are dropped, so "a//Nieczynni/" yields "a" and "Nieczynni"; a path of
        // only separators yields none and is not inactive.
        string[] segments = relativeGroupPath
            .Split(GroupSeparators, StringSplitOptions.RemoveEmptyEntries);
        foreach (string segment in segments) {
            // Each segment is trimmed before the ordinal ignore-case match, so " nieczynni "
            // counts as inactive.
            if (string.Equals(segment.Trim(), InactiveGroupSegment, StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Short label for a group path: the text after its last separator, or "(root)" for
    /// the empty root path.
    /// </summary>
    public static string GroupLabel(string relativeGroupPath) {
        if (relativeGroupPath is null) {
            throw new ArgumentNullException(nameof(relativeGroupPath));
        }

        if (relativeGroupPath.Length == 0) {
            return "(root)";
        }

        // Both separators count, so "Grupa 1\\Nieczynni" gives "Nieczynni"; a trailing separator
        // gives an empty label.
        int separator = relativeGroupPath.LastIndexOfAny(GroupSeparators);
        return separator >= 0 ? relativeGroupPath[(separator + 1)..] : relativeGroupPath;
    }
}
