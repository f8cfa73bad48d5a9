/*
 * Immutable records for the printed group list: a header label, a validity date and a year, over
 * ordered blocks of role-tagged rows and inactive names.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;

public sealed record GroupListDocument(
    string CongregationLabel,
    DateOnly ValidFrom,
    int Year,
    IReadOnlyList<GroupListBlock> Blocks);

public sealed record GroupListBlock(
    string Title,
    IReadOnlyList<GroupListRow> Rows,
    IReadOnlyList<string> InactiveNames);

public sealed record GroupListRow(string Name, GroupListRole Role);
