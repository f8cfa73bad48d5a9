/*
 * Status of an outsider period: pending, overdue, done or failed.
 */
namespace CongregationDirectoryManager.Core.Features.Outsiders.Application;

public enum OutsiderPeriodStatus
{
    Pending,
    Overdue,
    Done,
    Failed,
}
