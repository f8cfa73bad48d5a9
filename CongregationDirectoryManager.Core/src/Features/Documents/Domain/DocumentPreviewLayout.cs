/*
 * Preview shows pages as one continuous scroll or singly.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum DocumentPreviewLayout
{
    Continuous,
    SinglePage,
}
