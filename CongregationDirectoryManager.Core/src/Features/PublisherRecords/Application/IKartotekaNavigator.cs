namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>Opens a publisher's record from another screen.</summary>
public interface IKartotekaNavigator
{
    /// <summary>Shows the service-report page with the publisher of <paramref name="publisherKey"/> selected.</summary>
    void OpenServiceReportFor(string publisherKey);
}
