/*
 * Immutable record carrying a source year, a target year and four counts from a group import.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

public sealed record GroupImportResult(
    int SourceYear,
    int TargetYear,
    int GroupsCreated,
    int MembersAssigned,
    int MembersSkipped,
    int InactiveAssigned);
