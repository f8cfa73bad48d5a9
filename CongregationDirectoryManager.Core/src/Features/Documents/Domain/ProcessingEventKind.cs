/*
 * Stage reported by a processing event, from start through outcomes to idle.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum ProcessingEventKind
{
    Started,
    Progress,
    Completed,
    Failed,
    Cancelled,
    Idle,
}
