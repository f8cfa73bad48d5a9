/*
 * Turns a group-management snapshot and a congregation profile into a GroupListDocument. It makes
 * one block per snapshot group, in snapshot order, and then an optional ungrouped block. BuildRows
 * orders and deduplicates each group's rows. Sorted supplies the name ordering shared by members,
 * inactive names and ungrouped publishers. Nothing is written to disk; the result is plain data
 * for a writer.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;

/// <summary>
/// Reshapes the group-management snapshot into the printed sheet: per group the overseer first, then
/// the assistant, then the rest alphabetically; caredFor-inactive names only when asked; the ungrouped block last.
/// </summary>
public static class GroupListDocumentBuilder
{
    /// <summary>
    /// Title of the block holding publishers without a group; that block comes after every numbered
    /// group.
    /// </summary>
    public const string UngroupedTitle = "Bez grupy";

    public static GroupListDocument Build(
        GroupManagementSnapshot snapshot,
        CongregationProfile congregation,
        DateOnly validFrom,
        bool includeCaredForInactive)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        ArgumentNullException.ThrowIfNull(congregation);

        // Capacity is one block per group plus one for the possible ungrouped block.
        var blocks = new List<GroupListBlock>(snapshot.Groups.Count + 1);
        foreach (ServiceGroupView group in snapshot.Groups)
        {
            // Every group gets a block, even one with no rows; its inactive names stay empty
            // unless includeCaredForInactive is set.
            List<string> inactive = includeCaredForInactive
                ? SortedNames(group.InactiveMembers)
                : [];

            blocks.Add(new GroupListBlock(
                Title: ServiceGroupNaming.Label(group.Number),
                Rows: BuildRows(group),
                InactiveNames: inactive));
        }

        // An empty ungrouped list adds no block at all. Ungrouped publishers all get the Member
        // role and are not deduplicated.
        if (snapshot.Ungrouped.Count > 0)
        {
            List<GroupListRow> rows = [.. Sorted(snapshot.Ungrouped)
                .Select(m => new GroupListRow(m.DisplayName, GroupListRole.Member))];

            blocks.Add(new GroupListBlock(
                Title: UngroupedTitle,
                Rows: rows,
                InactiveNames: []));
        }

        return new GroupListDocument(
            CongregationLabel: congregation.HeaderLabel,
            ValidFrom: validFrom,
            Year: snapshot.Year,
            Blocks: blocks);
    }

    private static List<GroupListRow> BuildRows(ServiceGroupView group)
    {
        var rows = new List<GroupListRow>(group.Members.Count + 2);
        // Tracks the PublisherIds already placed. If one publisher is both overseer and assistant,
        // only the Overseer row appears, and an overseer who is also in Members is not listed
        // again.
        var seen = new HashSet<int>();

        // A publisher already listed is not repeated.
        if (group.Overseer is { } overseer && seen.Add(overseer.PublisherId))
            rows.Add(new GroupListRow(overseer.DisplayName, GroupListRole.Overseer));

        if (group.Assistant is { } assistant && seen.Add(assistant.PublisherId))
            rows.Add(new GroupListRow(assistant.DisplayName, GroupListRole.Assistant));

        foreach (GroupMemberView member in Sorted(group.Members))
        {
            if (seen.Add(member.PublisherId))
                rows.Add(new GroupListRow(member.DisplayName, GroupListRole.Member));
        }

        return rows;
    }

    /// <summary>
    /// Orders by display name using NameCollation, then by Key ordinally, so equal names always
    /// keep a fixed order.
    /// </summary>
    private static IEnumerable<GroupMemberView> Sorted(IEnumerable<GroupMemberView> members) =>
        members
            .OrderBy(m => m.DisplayName, NameCollation.Comparer)
            .ThenBy(m => m.Key, StringComparer.Ordinal);

    private static List<string> SortedNames(IEnumerable<GroupMemberView> members) =>
        [.. Sorted(members).Select(m => m.DisplayName)];
}
