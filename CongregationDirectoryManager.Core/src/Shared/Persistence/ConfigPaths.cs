/*
 * Computes once, at type initialization, where the application keeps its per-user data: one folder
 * under the roaming ApplicationData folder. The database file, documents folder, search-index
 * folder and SQLite connection string are all derived from it. Callers can run
 * EnsureConfigDirectory to create that folder.
 */
namespace CongregationDirectoryManager.Core.Shared.Persistence;

public static class ConfigPaths
{
    private const string CompanyFolderName = "CongregationDirectoryManager";
    private const string DatabaseFileName = "cdm.db";

    public static void EnsureConfigDirectory()
    {
        _ = Directory.CreateDirectory(ConfigDirectory);
    }

    private static string ResolveConfigDirectory()
    {
        var root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
        return Path.Combine(root, CompanyFolderName);
    }

    /// <summary>
    /// Static auto-property initializers run in textual order, so ConfigDirectory must stay above
    /// every path built from it; moving one of them higher would hand Path.Combine a null and fail
    /// type initialization.
    /// </summary>
    public static string ConfigDirectory { get; } = ResolveConfigDirectory();
    public static string DatabasePath { get; } = Path.Combine(ConfigDirectory, DatabaseFileName);
    /// <summary>Directory holding the stored source-document files.</summary>
    public static string DocumentsDirectory { get; } = Path.Combine(ConfigDirectory, "documents");
    /// <summary>Directory holding the Lucene.NET full-text index.</summary>
    public static string SearchIndexDirectory { get; } = Path.Combine(ConfigDirectory, "search-index");
    public static string ConnectionString { get; } = $"Data Source={DatabasePath}";
}
