/*
 * One entry in a publisher picker, with its key, display name and group label.
 */
namespace CongregationDirectoryManager.Core.Shared;

public sealed record PublisherPickerItem(string Key, string DisplayName, string GroupLabel);
