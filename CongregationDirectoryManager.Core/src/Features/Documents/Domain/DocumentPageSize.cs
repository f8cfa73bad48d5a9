namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// A page's size in PDF points.
/// </summary>
public readonly record struct DocumentPageSize(double WidthPt, double HeightPt);
