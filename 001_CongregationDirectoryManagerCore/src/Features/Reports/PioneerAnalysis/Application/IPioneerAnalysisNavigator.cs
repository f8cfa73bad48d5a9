namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;

/// <summary>Opens the pioneer analysis (Services → Analysis → Pioneers) in the shell.</summary>
public interface IPioneerAnalysisNavigator
{
    void OpenPioneerAnalysis();
}
