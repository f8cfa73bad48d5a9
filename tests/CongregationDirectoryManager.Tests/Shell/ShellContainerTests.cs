/*
 * Builds the dependency-injection container the way the desktop app does, over a SQLite database
 * in a per-instance temporary directory, and checks that the shell and every registered view model
 * resolve. Services() creates and migrates the database before registering anything. Each call
 * yields a fresh collection over the same file, so a second container sees settings saved through
 * the first. Dispose removes the directory afterwards.
 */
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using CongregationDirectoryManager.Desktop.Composition;
using CongregationDirectoryManager.Desktop.Dialogs;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace CongregationDirectoryManager.Tests.Shell;

public sealed class ShellContainerTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("cdm-tests-").FullName;

    [Fact]
    public void ContainerBuiltAsAppDoesResolvesTheShellAndEveryViewModel()
    {
        var services = Services();
        using var container = services.BuildServiceProvider();

        Assert.NotNull(container.GetRequiredService<ShellViewModel>().CurrentPage);
        // Every registered type named with the ViewModel suffix, checked once even if registered
        // more than once.
        foreach (var viewModel in services.Select(d => d.ServiceType).Where(t => t.Name.EndsWith("ViewModel", StringComparison.Ordinal)).Distinct())
        {
            Assert.NotNull(container.GetRequiredService(viewModel));
        }
    }

    [Fact]
    public void ThePrisonEntriesFollowTheMinistrySwitchAtOnceAndAtTheNextStart()
    {
        using (var container = Services().BuildServiceProvider())
        {
            var shell = container.GetRequiredService<ShellViewModel>();
            Assert.False(shell.IsPrisonMinistryEnabled);
            // The change reaches the already resolved shell without rebuilding it.
            container.GetRequiredService<SettingsViewModel>().PrisonMinistry.IsEnabled = true;
            Assert.True(shell.IsPrisonMinistryEnabled);
        }

        // A new container over the same database file reads back the saved switch.
        using var next = Services().BuildServiceProvider();
        Assert.True(next.GetRequiredService<ShellViewModel>().IsPrisonMinistryEnabled);
    }

    /// <summary>As App.BuildContainerAndShell: the desktop services, then App's dialog service and settings store.</summary>
    private ServiceCollection Services()
    {
        // Pooling=False leaves no pooled connection holding the file open when Dispose deletes the
        // directory.
        var factory = new CdmDbContextFactory($"Data Source={Path.Combine(_directory, "cdm.db")};Pooling=False");
        factory.EnsureMigrated();
        var services = new ServiceCollection();
        services.AddCdmDesktopServices(_directory);
        services.AddSingleton<IDialogService>(new WindowDialogService());
        services.AddSingleton<ISettingsStore>(new EfSettingsStore(factory));
        services.AddSingleton<IDbContextFactory<CdmDbContext>>(factory);
        return services;
    }

    public void Dispose() => Directory.Delete(_directory, recursive: true);
}
