using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using CongregationDirectoryManager.Desktop.Updates;
using NSubstitute;
using Xunit;

namespace CongregationDirectoryManager.Tests.Shell;

public sealed class UpdateCheckTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("cdm-tests-").FullName;

    [Fact]
    public async Task StandInFeedOffersTheNewerVersionAndASkippedVersionIsNotOfferedAgain()
    {
        var factory = new CdmDbContextFactory($"Data Source={Path.Combine(_directory, "cdm.db")};Pooling=False");
        factory.EnsureMigrated();
        var settings = new EfSettingsStore(factory);
        settings.Set(AppUpdateService.FeedUrlOverride, StandInFeed());
        var dialogs = Substitute.For<IDialogService>();
        dialogs.ShowUpdatePromptAsync(default!, default!, default).ReturnsForAnyArgs(UpdatePromptChoice.SkipVersion);
        var updates = new AppUpdateService(dialogs, settings, Substitute.For<IStatusReporter>(), "https://updates.example");

        await updates.CheckAsync(manual: true);
        await dialogs.Received(1).ShowUpdatePromptAsync(Arg.Any<string>(), Arg.Is<string>(m => m.Contains("9.9.0")), true);
        Assert.Equal("9.9.0", settings.Get(AppSettingKeys.SkippedUpdateVersion));

        dialogs.ClearReceivedCalls();
        await updates.CheckAsync(manual: true);
        await dialogs.DidNotReceiveWithAnyArgs().ShowUpdatePromptAsync(default!, default!, default);
    }

    private static string StandInFeed()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(directory.FullName, "stubs", "update-feed")))
        {
            directory = directory.Parent!;
        }

        return Path.Combine(directory.FullName, "stubs", "update-feed");
    }

    public void Dispose() => Directory.Delete(_directory, recursive: true);
}
