namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

/// <summary>The service groups of a year: their members, roles and the inactive in their care.</summary>
public interface IGroupManagementService
{
    GroupManagementSnapshot ListGroups(int year);

    /// <summary>Adds the next group to the year and returns its number.</summary>
    int CreateGroup(int year);

    void DeleteGroup(int groupId);

    /// <summary>Moves the publisher to the group, or out of every group when the number is null.</summary>
    void MoveMember(string publisherKey, int year, int? targetGroupNumber);

    void SetOverseer(int groupId, int? publisherId);

    void SetAssistant(int groupId, int? publisherId);

    void AssignInactiveToGroup(int year, int publisherId, int? groupId);

    /// <summary>The latest year before <paramref name="year"/> that has groups, or null.</summary>
    int? ResolvePreviousYearWithGroups(int year);

    GroupImportResult ImportGroupsFromYear(int sourceYear, int targetYear);
}
