/*
 * Shows a newly created pioneer analysis view model in the shell on every call; the shell comes
 * through a Lazy and is resolved on first use.
 */
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Navigation;

/// <summary>Opens the pioneer analysis page.</summary>
public sealed class PioneerAnalysisNavigator(Lazy<ShellViewModel> shell, Func<PioneerAnalysisViewModel> analysis) : Core.Features.PublisherRecords.Application.IPioneerAnalysisNavigator
{
    public void OpenPioneerAnalysis() => shell.Value.Show(analysis());
}
