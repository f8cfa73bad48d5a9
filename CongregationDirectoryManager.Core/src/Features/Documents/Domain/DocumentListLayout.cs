/*
 * Document list arrangement: a flat list or a tag tree.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum DocumentListLayout
{
    Flat,
    TagTree,
}
