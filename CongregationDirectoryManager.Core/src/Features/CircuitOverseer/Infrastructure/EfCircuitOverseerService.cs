/*
 * Persists one contact row through EF Core under a fixed singleton Id. Each call opens its own
 * short-lived context from the factory, so no context is shared between calls. Get reads without
 * tracking and falls back to Empty when no row exists, while SetAsync loads or creates the row,
 * normalizes each field and saves.
 */
using Microsoft.EntityFrameworkCore;
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Domain;
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Core.Features.CircuitOverseer.Infrastructure;

public sealed partial class EfCircuitOverseerService : ICircuitOverseerService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfCircuitOverseerService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public CircuitOverseerContact Get()
    {
        using var db = _factory.CreateDbContext();
        var row = db.CircuitOverseers
            .AsNoTracking()
            .FirstOrDefault(e => e.Id == CircuitOverseerEntity.SingletonId);

        // A missing row means nothing has been saved yet, so callers get Empty rather than null.
        return row is null
            ? CircuitOverseerContact.Empty
            : new CircuitOverseerContact(row.Name, row.Phone, row.Email, row.Address);
    }

    /// <summary>
    /// Stores the contact in the single row, creating it on first save. Blank fields are stored
    /// as null and the rest trimmed.
    /// </summary>
    public async Task SetAsync(CircuitOverseerContact contact, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(contact);
        await using var db = await _factory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        // One timestamp is used so a newly created row gets equal CreatedAtUtc and UpdatedAtUtc.
        var now = DateTime.UtcNow;
        // The row is loaded with tracking so the assignments below are saved by SaveChangesAsync.
        var row = await db.CircuitOverseers
            .FirstOrDefaultAsync(e => e.Id == CircuitOverseerEntity.SingletonId, cancellationToken)
            .ConfigureAwait(false);
        if (row is null)
        {
            // Id must be set here because the key is configured as never generated; CreatedAtUtc
            // is set only on creation, so later saves keep it.
            row = new CircuitOverseerEntity { Id = CircuitOverseerEntity.SingletonId, CreatedAtUtc = now };
            db.CircuitOverseers.Add(row);
        }

        // Saving all-blank fields clears the stored values and keeps the row; for example " 555 "
        // is stored as "555" and "   " as null.
        row.Name = Normalize(contact.Name);
        row.Phone = Normalize(contact.Phone);
        row.Email = Normalize(contact.Email);
        row.Address = Normalize(contact.Address);
        row.UpdatedAtUtc = now;
        await db.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }

    private static string? Normalize(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
