namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>One alphabetical list, or one block per service group.</summary>
public enum ContactExportLayout
{
    Alphabetical,
    ByGroup,
}
