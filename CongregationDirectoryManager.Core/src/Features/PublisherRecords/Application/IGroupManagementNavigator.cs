namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>Opens group management, e.g. after a new service year is created.</summary>
public interface IGroupManagementNavigator
{
    void RequestNavigation(int year);
}
