namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>Opens the pioneer analysis page.</summary>
public interface IPioneerAnalysisNavigator
{
    void OpenPioneerAnalysis();
}
