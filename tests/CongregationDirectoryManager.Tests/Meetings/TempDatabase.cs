/*
 * Gives each test its own migrated SQLite file with the requested service years created, and makes
 * the latest of those years active. Status messages are collected as "severity: message" strings
 * in Reports. WaitFor polls for saves that an edit starts without returning a task.
 */
using Xunit;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Tests.Meetings;

/// <summary>A migrated SQLite database in a temp file, with the given service years created.</summary>
internal sealed class TempDatabase : IDisposable
{
    /// <summary>
    /// A new GUID per instance keeps the test databases apart.
    /// </summary>
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"cdm-test-{Guid.NewGuid():N}.db");

    public TempDatabase(params int[] years)
    {
        // Pooling is off so that no pooled connection keeps the file open when Dispose deletes it.
        Factory = new CdmDbContextFactory($"Data Source={_path};Pooling=False");
        Factory.EnsureMigrated();
        var serviceYears = new EfServiceYearService(Factory);
        foreach (var year in years) serviceYears.CreateYear(year);
        ActiveYear = new EfActiveServiceYearProvider(Factory, new EfSettingsStore(Factory));
        // With no years given, no active year is set.
        if (years.Length > 0) ActiveYear.SetActiveYear(years.Max());
    }

    public CdmDbContextFactory Factory { get; }

    public EfActiveServiceYearProvider ActiveYear { get; }

    public List<string> Reports { get; } = [];

    /// <summary>
    /// Each read creates a new reporter, but every one writes into the same Reports list.
    /// </summary>
    public IStatusReporter Status => new Reporter(Reports);

    public void Dispose() => File.Delete(_path);

    /// <summary>Waits for work an edit started without awaiting it.</summary>
    public static async Task WaitFor(Func<bool> condition)
    {
        // Checks up to 100 times, 20 ms apart (about two seconds in all), then asserts once more
        // so a condition that never came true fails the test.
        for (int i = 0; i < 100 && !condition(); i++) await Task.Delay(20);
        Assert.True(condition());
    }

    private sealed class Reporter(List<string> reports) : IStatusReporter
    {
        public void Report(StatusSeverity severity, string message) => reports.Add($"{severity}: {message}");
    }
}
