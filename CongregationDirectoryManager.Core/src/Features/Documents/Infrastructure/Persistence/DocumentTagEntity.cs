/*
 * Join rows connecting a document to one tag, publisher, outsider or prison facility. Each holds
 * both foreign keys and both navigations, and the pair of IDs forms the row's key.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;

public sealed class DocumentTagEntity
{
    public int DocumentId { get; set; }
    /// <summary>
    /// null! only silences nullable warnings; the navigation stays null until EF loads it, so code
    /// should rely on DocumentId when the row was fetched without Include.
    /// </summary>
    public DocumentEntity Document { get; set; } = null!;

    public int TagId { get; set; }
    public TagEntity Tag { get; set; } = null!;
}

public sealed class DocumentPublisherEntity
{
    public int DocumentId { get; set; }
    public DocumentEntity Document { get; set; } = null!;

    public int PublisherId { get; set; }
    public PublisherRecords.Infrastructure.Persistence.PublisherEntity Publisher { get; set; } = null!;
}

public sealed class DocumentOutsiderEntity
{
    public int DocumentId { get; set; }
    public DocumentEntity Document { get; set; } = null!;

    public int OutsiderId { get; set; }
    public Outsiders.Infrastructure.Persistence.OutsiderEntity Outsider { get; set; } = null!;
}

public sealed class DocumentFacilityEntity
{
    public int DocumentId { get; set; }
    public DocumentEntity Document { get; set; } = null!;

    public int FacilityId { get; set; }
    public PrisonMinistry.Infrastructure.Persistence.PrisonFacilityEntity Facility { get; set; } = null!;
}
