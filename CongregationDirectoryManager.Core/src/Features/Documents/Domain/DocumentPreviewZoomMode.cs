/*
 * Preview zoom: fit width, fit whole page or custom.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum DocumentPreviewZoomMode
{
    FitWidth,
    FitPage,
    Custom,
}
