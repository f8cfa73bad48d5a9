using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Application;

/// <summary>
/// Noticing that an Outsider is about to be typed a second time — the duplicate
/// question. Pure on purpose: the screen owns the actual prompt, a web page would render
/// its own, and none of them get to reimplement what counts as the same name. The list of
/// existing names is handed in by the caller.
/// </summary>
public static class OutsiderNameMatcher
{
    /// <summary>
    /// The name already standing in <paramref name="existingNames"/> that
    /// <paramref name="typed"/> walks back into, or <c>null</c>.
    /// </summary>
    /// <remarks>
    /// Compared on the folded form (see <see cref="DiacriticFolding"/>) and not just
    /// casefolded, so a retyping that differs only in accents or case still counts as the
    /// same name.
    /// </remarks>
    public static string? FindDuplicate(string typed, IEnumerable<string> existingNames)
    {
        // A null typed name is allowed and simply finds nothing; a null list is a caller error.
        ArgumentNullException.ThrowIfNull(existingNames);
        var key = Key(typed);
        // A blank name never matches, not even a blank entry in the list.
        if(key.Length == 0)
            return null;
        // Returns the first match in the caller's order, spelled as stored, so "Eva  Berg " finds
        // "Eva Berg".
        return existingNames.FirstOrDefault(name => Key(name) == key);
    }

    /// <summary>
    /// Case- and accent-folded, with the interior blanks collapsed. A double space inside
    /// a name is easy to type by accident; trimming only the ends would let <c>"Eva  Berg "</c>
    /// read as somebody else.
    /// </summary>
    private static string Key(string? name) =>
        string.Join(' ', DiacriticFolding.Fold(name ?? "").Split(' ',
            StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
}
