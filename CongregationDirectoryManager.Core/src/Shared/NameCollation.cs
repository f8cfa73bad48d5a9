using System;

namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// The name comparison rule shared by publisher search and importer uniqueness:
/// current-culture, case-insensitive comparison.
/// </summary>
public static class NameCollation {
    /// <summary>Shared stateless instance.</summary>
    public static StringComparer Comparer => StringComparer.CurrentCultureIgnoreCase;
}
