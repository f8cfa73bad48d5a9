namespace CongregationDirectoryManager.Core.Features.Reports.Pioneers.Domain;

/// <summary>Which pioneer list a publisher falls in for a month.</summary>
public enum PioneerCategory
{
    Regular,
    Auxiliary,
    Special,
    FieldMissionary,
}
