namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;

/// <summary>
/// The part a person plays in a printed group block. Member is the default, so
/// <c>default(GroupListRole)</c> stands for an ordinary row.
/// </summary>
public enum GroupListRole
{
    Member,
    Overseer,
    Assistant,
}
