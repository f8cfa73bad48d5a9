using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// A publisher's identity. <see cref="IdentityHash"/> is the dedup key, stored rather
/// than recomputed so uniqueness is enforced by the database and can use an index.
/// Contact/emergency data is child rows rather than JSON blobs.
/// </summary>
public sealed class PublisherEntity
{
    public int Id { get; set; }

    /// <summary>
    /// Optional, unlike DisplayName, which the configuration requires.
    /// </summary>
    public string? PersonName { get; set; }

    /// <summary>
    /// Must be set before saving: it is required, and two publishers with the same hash violate the
    /// unique index.
    /// </summary>
    public string IdentityHash { get; set; } = "";

    public string DisplayName { get; set; } = "";

    /// <summary>Raw PDF text, kept so the record can be reproduced rather than reformatted.</summary>
    public string? DateOfBirth { get; set; }

    /// <summary>Raw PDF text.</summary>
    public string? DateOfBaptism { get; set; }

    /// <summary>
    /// Null means not recorded.
    /// </summary>
    public Gender? Gender { get; set; }

    /// <summary>
    /// Required, so an unknown address is stored as an empty string, never null.
    /// </summary>
    public string Address { get; set; } = "";

    public List<ContactPhoneEntity> Phones { get; set; } = new();

    public List<ContactEmailEntity> Emails { get; set; } = new();

    public List<EmergencyContactEntity> EmergencyContacts { get; set; } = new();

    /// <summary>Inactive-period record. One per person at most.</summary>
    public InactiveCardEntity? InactiveCard { get; set; }

    /// <summary>One per service year this publisher had anything recorded for.</summary>
    public List<ServiceYearCardEntity> Cards { get; set; } = new();

    /// <summary>
    /// Open transfers stop a new service year from seeding a card for this publisher.
    /// </summary>
    public List<PublisherTransferEntity> Transfers { get; set; } = new();

    public DateTime CreatedAtUtc { get; set; }

    public DateTime UpdatedAtUtc { get; set; }

    /// <summary>
    /// Soft delete. The query filter hides the row, but the unique hash index still counts it, so a
    /// deleted publisher's hash cannot be reused.
    /// </summary>
    public bool IsDeleted { get; set; }

    public DateTime? DeletedAtUtc { get; set; }
}

/// <summary>
/// The phone, email and emergency contact types are reached only through the publisher collections
/// and have no navigation back to it.
/// </summary>
public sealed class ContactPhoneEntity
{
    public int Id { get; set; }

    public int PublisherId { get; set; }

    public string Value { get; set; } = "";
}

public sealed class ContactEmailEntity
{
    public int Id { get; set; }

    public int PublisherId { get; set; }

    public string Value { get; set; } = "";
}

public sealed class EmergencyContactEntity
{
    public int Id { get; set; }

    public int PublisherId { get; set; }

    public string Name { get; set; } = "";

    public string Phone { get; set; } = "";
}

internal sealed class PublisherEntityConfiguration : IEntityTypeConfiguration<PublisherEntity>
{
    public void Configure(EntityTypeBuilder<PublisherEntity> builder)
    {
        builder.ToTable("Publishers");
        builder.HasKey(e => e.Id);

        // The dedup key: one hash must never end up pointing at two rows.
        builder.HasIndex(e => e.IdentityHash).IsUnique();

        builder.Property(e => e.IdentityHash).IsRequired();
        builder.Property(e => e.DisplayName).IsRequired();
        builder.Property(e => e.Address).IsRequired();

        // All contact rows and service year cards are removed when the publisher row is
        // hard-deleted. A soft delete leaves them in place.
        builder.HasMany(e => e.Phones).WithOne().HasForeignKey(p => p.PublisherId).OnDelete(DeleteBehavior.Cascade);
        builder.HasMany(e => e.Emails).WithOne().HasForeignKey(p => p.PublisherId).OnDelete(DeleteBehavior.Cascade);
        builder.HasMany(e => e.EmergencyContacts).WithOne().HasForeignKey(p => p.PublisherId).OnDelete(DeleteBehavior.Cascade);
        // Transfers and the inactive card are not configured here.
        builder.HasMany(e => e.Cards).WithOne(c => c.Publisher).HasForeignKey(c => c.PublisherId).OnDelete(DeleteBehavior.Cascade);

        // Code that loads cards for soft-deleted publishers, or restores those publishers, has to
        // bypass this filter.
        builder.HasQueryFilter(e => !e.IsDeleted);
    }
}

internal sealed class ContactPhoneEntityConfiguration : IEntityTypeConfiguration<ContactPhoneEntity>
{
    public void Configure(EntityTypeBuilder<ContactPhoneEntity> builder)
    {
        builder.ToTable("ContactPhones");
        builder.HasKey(e => e.Id);
        builder.Property(e => e.Value).IsRequired();
    }
}

internal sealed class ContactEmailEntityConfiguration : IEntityTypeConfiguration<ContactEmailEntity>
{
    public void Configure(EntityTypeBuilder<ContactEmailEntity> builder)
    {
        builder.ToTable("ContactEmails");
        builder.HasKey(e => e.Id);
        builder.Property(e => e.Value).IsRequired();
    }
}

internal sealed class EmergencyContactEntityConfiguration : IEntityTypeConfiguration<EmergencyContactEntity>
{
    public void Configure(EntityTypeBuilder<EmergencyContactEntity> builder)
    {
        builder.ToTable("EmergencyContacts");
        builder.HasKey(e => e.Id);
        builder.Property(e => e.Name).IsRequired();
        builder.Property(e => e.Phone).IsRequired();
    }
}
