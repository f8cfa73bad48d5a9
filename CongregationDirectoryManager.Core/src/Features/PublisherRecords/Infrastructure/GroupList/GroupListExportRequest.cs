using CongregationDirectoryManager.Core.Features.Settings.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;

/// <summary>
/// Parameters for exporting the group list of one year.
/// </summary>
public sealed record GroupListExportRequest(
    int Year,
    string DestinationFile,
    CongregationProfile Congregation,
    DateOnly ValidFrom,
    bool IncludeCaredForInactive);
