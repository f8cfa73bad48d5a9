/*
 * Immutable records that carry one year's group layout to the view models. Each group has an
 * optional overseer and assistant and separate active and inactive member lists, and the snapshot
 * also holds the publishers outside every group. Empty gives a snapshot for a year with all lists
 * empty.
 */
using System.Collections.Generic;
using JwPdfManagement.Documents.S21;
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
public sealed record GroupMemberView(
    int PublisherId,
    string Key,
    string DisplayName,
    AppointmentType Appointments,
    bool IsInactive);
public sealed record ServiceGroupView(
    int Id,
    int Number,
    string Label,
    GroupMemberView? Overseer,
    GroupMemberView? Assistant,
    IReadOnlyList<GroupMemberView> Members,
    IReadOnlyList<GroupMemberView> InactiveMembers);
public sealed record GroupManagementSnapshot(
    int Year,
    IReadOnlyList<ServiceGroupView> Groups,
    IReadOnlyList<GroupMemberView> Ungrouped,
    IReadOnlyList<GroupMemberView> UnassignedInactive)
{
    public static GroupManagementSnapshot Empty(int year)
        => new(Year: year, Groups: [], Ungrouped: [], UnassignedInactive: []);
}
