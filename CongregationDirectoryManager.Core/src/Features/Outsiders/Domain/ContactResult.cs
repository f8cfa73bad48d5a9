/*
 * Outcome of a contact attempt: not attempted, succeeded or failed.
 */
namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

public enum ContactResult
{
    NotAttempted,
    Succeeded,
    Failed,
}
