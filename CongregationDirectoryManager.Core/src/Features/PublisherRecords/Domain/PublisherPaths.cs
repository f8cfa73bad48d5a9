namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Converts between the absolute paths the app works with and the
/// root-relative paths recorded in <see cref="PublisherCacheEntry"/>.
/// Relative paths survive the whole tree being copied to another computer.
/// </summary>
public static class PublisherPaths
{
    /// <summary>
    /// Root-relative, forward-slash path. Falls back to the normalized
    /// absolute path when the file lives outside the root.
    /// </summary>
    public static string ToRelative(string root, string absolutePath)
    {
        ArgumentException.ThrowIfNullOrEmpty(root);
        ArgumentException.ThrowIfNullOrEmpty(absolutePath);
        var rel = Path.GetRelativePath(root, absolutePath);
        // A path outside the root comes back as "../x" or stays rooted on another drive; both fall
        // back to the absolute path, which then does not move with the folder.
        if (Path.IsPathRooted(rel) || rel.StartsWith("..", StringComparison.Ordinal))
            return Normalize(absolutePath);
        return Normalize(rel);
    }

    /// <summary>
    /// The lower-cased key used for case-insensitive comparison, e.g. for the
    /// removal list handed to <see cref="IPublisherCacheStore.ApplyChanges"/>.
    /// </summary>
    public static string ToRelativeKey(string root, string absolutePath)
        => ToRelative(root, absolutePath).ToLowerInvariant();

    /// <summary>
    /// Slashes only; casing is left as is.
    /// </summary>
    private static string Normalize(string path) => path.Replace('\\', '/');
}
