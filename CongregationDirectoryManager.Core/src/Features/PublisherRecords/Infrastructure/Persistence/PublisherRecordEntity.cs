/*
 * Defines the stored shape of a publisher record and its table mapping. Each record has a unique
 * identity hash, the PDF path it relates to, personal details, and three lists that are saved as
 * JSON on the same row instead of in separate tables.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;
using System.Collections.Generic;

/// <summary>
/// The stored schema for a publisher record: phones, e-mails and emergency contacts are kept as
/// JSON collections on the row.
/// </summary>
public sealed class PublisherRecordEntity
{
    public int Id { get; set; }

    public string IdentityHash { get; set; } = "";

    public string PdfPath { get; set; } = "";

    public string PdfPathLower { get; set; } = "";

    /// <summary>
    /// Name and both dates are nullable and kept as strings, so no date parsing or checking happens
    /// when they are stored.
    /// </summary>
    public string? PersonName { get; set; }

    public string? DateOfBirth { get; set; }

    public string? DateOfBaptism { get; set; }

    public AppointmentType Appointments { get; set; }

    public string Address { get; set; } = "";

    /// <summary>
    /// Nullable, so a record can be stored without a hope designation.
    /// </summary>
    public HopeDesignation? Hope { get; set; }

    public DateTime UpdatedAtUtc { get; set; }

    /// <summary>
    /// These lists are mapped as owned JSON collections in the configuration below, so their entry
    /// types need no key or table of their own.
    /// </summary>
    public List<PhoneEntry> Phones { get; set; } = [];

    public List<EmailEntry> Emails { get; set; } = [];

    public List<EmergencyContactEntry> EmergencyContacts { get; set; } = [];
}

public sealed class PhoneEntry
{
    public string Value { get; set; } = "";
}

public sealed class EmailEntry
{
    public string Value { get; set; } = "";
}

public sealed class EmergencyContactEntry
{
    public string Name { get; set; } = "";
    public string Phone { get; set; } = "";
}

internal sealed class PublisherRecordEntityConfiguration : IEntityTypeConfiguration<PublisherRecordEntity>
{
    public void Configure(EntityTypeBuilder<PublisherRecordEntity> builder)
    {
        builder.ToTable("PublisherRecords");
        builder.HasKey(e => e.Id);
        // Unique, so each identity hash has at most one record.
        builder.HasIndex(e => e.IdentityHash).IsUnique();
        // Not unique: more than one record may point at the same PDF path, and the index only
        // speeds up lookups by path.
        builder.HasIndex(e => e.PdfPathLower);
        builder.Property(e => e.IdentityHash).IsRequired();
        builder.Property(e => e.PdfPath).IsRequired();
        builder.Property(e => e.PdfPathLower).IsRequired();
        builder.Property(e => e.Address).IsRequired();

        // ToJson stores each list in a single JSON column on the PublisherRecords row; the whole
        // list is loaded and saved together with its record.
        builder.OwnsMany(e => e.Phones, owned => owned.ToJson());
        builder.OwnsMany(e => e.Emails, owned => owned.ToJson());
        builder.OwnsMany(e => e.EmergencyContacts, owned => owned.ToJson());
    }
}
