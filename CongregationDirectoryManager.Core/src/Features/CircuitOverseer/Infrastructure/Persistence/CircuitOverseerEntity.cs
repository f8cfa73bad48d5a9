using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.CircuitOverseer.Infrastructure.Persistence;

/// <summary>
/// Singleton row holding the contact details of the circuit overseer.
/// </summary>
public sealed class CircuitOverseerEntity
{
    /// <summary>
    /// The only key the single row uses. Get looks the row up by this value.
    /// </summary>
    public const int SingletonId = 1;

    public int Id { get; set; }

    public string? Name { get; set; }

    public string? Phone { get; set; }

    public string? Email { get; set; }

    public string? Address { get; set; }

    public DateTime CreatedAtUtc { get; set; }

    public DateTime UpdatedAtUtc { get; set; }
}

internal sealed class CircuitOverseerEntityConfiguration : IEntityTypeConfiguration<CircuitOverseerEntity>
{
    public void Configure(EntityTypeBuilder<CircuitOverseerEntity> builder)
    {
        // The table name is fixed explicitly, so renaming the class does not rename the table.
        builder.ToTable("CircuitOverseer");
        builder.HasKey(e => e.Id);
        builder.Property(e => e.Id).ValueGeneratedNever(); // singleton: Id is supplied by the service
    }
}
