namespace CongregationDirectoryManager.Core.Shared;

/// <summary>Direction of a list sort.</summary>
public enum SortDirection
{
    Ascending,
    Descending,
}
