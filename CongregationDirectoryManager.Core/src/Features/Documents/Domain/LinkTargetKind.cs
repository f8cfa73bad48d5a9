/*
 * Kind of entity a document can be linked to.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum LinkTargetKind
{
    Publisher,
    Outsider,
    Facility,
}
