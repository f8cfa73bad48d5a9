namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>
/// One service month offered in the report period fields.
/// </summary>
public sealed record PeriodMonthOption(int? Ordinal, string Label)
{
    /// <summary>
    /// List controls that display items through ToString show only Label, whatever Ordinal holds.
    /// </summary>
    public override string ToString() => Label;
}
