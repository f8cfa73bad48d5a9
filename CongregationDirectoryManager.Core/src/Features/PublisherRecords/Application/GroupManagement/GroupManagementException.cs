/*
 * Sealed exception with no fields of its own, built from a message, optionally wrapping an inner
 * exception as its cause.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

public sealed class GroupManagementException : Exception
{
    public GroupManagementException(string message) : base(message) { }
    public GroupManagementException(string message, Exception innerException) : base(message, innerException) { }
}
