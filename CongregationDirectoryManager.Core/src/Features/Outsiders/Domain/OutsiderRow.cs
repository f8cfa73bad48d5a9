namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>
/// One outsider record plus its two contact-period rows.
/// <see cref="PeriodOf"/> picks <see cref="Period2"/> for period 2 and
/// <see cref="Period1"/> otherwise.
/// </summary>
public sealed record OutsiderRow(Outsider Person, OutsiderPeriod Period1, OutsiderPeriod Period2)
{
    /// <summary>
    /// SharedDeadline reads through this, so an unknown period number takes Period1's deadlines.
    /// </summary>
    public OutsiderPeriod PeriodOf(int period) => period == ContactWindow.Period2 ? Period2 : Period1;
}
