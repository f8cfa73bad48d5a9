using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Navigation;

/// <summary>Opens the service-report page with a publisher selected, from any other screen.</summary>
public sealed class KartotekaNavigator(Lazy<ShellViewModel> shell, PublisherListViewModel publishers) : IKartotekaNavigator
{
    public void OpenServiceReportFor(string publisherKey)
    {
        publishers.TrySelectByKey(publisherKey);
        shell.Value.Show(publishers);
    }
}
