using System;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// The user-chosen documents root folder. The path must not be null or empty.
/// </summary>
public sealed record RootDirectory
{
    public RootDirectory(string Path)
    {
        this.Path = ValidatePath(Path);
    }

    public string Path { get; }

    private static string ValidatePath(string path)
    {
        // Throws for null and empty only; a whitespace-only path is accepted as given.
        ArgumentException.ThrowIfNullOrEmpty(path);
        return path;
    }
}
