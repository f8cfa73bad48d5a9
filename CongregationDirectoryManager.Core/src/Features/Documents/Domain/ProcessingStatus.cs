/*
 * Processing state of a document: pending, running, done or failed.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum ProcessingStatus
{
    Pending,
    Running,
    Done,
    Failed,
}
