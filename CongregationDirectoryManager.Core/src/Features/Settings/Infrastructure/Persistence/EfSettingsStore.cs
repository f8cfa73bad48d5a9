/*
 * Reads and writes typed settings as string values in a key/value table, one row per key. Each
 * call opens its own short-lived context from the factory, so calls share no tracked state, and
 * the setting definition converts between the stored string and the typed value.
 */
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;

/// <summary>
/// <see cref="ISettingsStore"/> backed by the shared SQLite Settings table
/// (key/value rows). Entity and mapping live in this folder so durable
/// persistence stays a swappable infrastructure concern.
/// </summary>
public sealed class EfSettingsStore : ISettingsStore
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfSettingsStore(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public T Get<T>(SettingDefinition<T> definition)
    {
        ArgumentNullException.ThrowIfNull(definition);
        using var db = _factory.CreateDbContext();
        // A missing row passes null to Deserialize, which decides what Get returns.
        var row = db.Settings.AsNoTracking().FirstOrDefault(s => s.Key == definition.Key);
        return definition.Deserialize(row?.Value);
    }

    public void Set<T>(SettingDefinition<T> definition, T value)
    {
        ArgumentNullException.ThrowIfNull(definition);
        using var db = _factory.CreateDbContext();
        // Tracked query, so the Value assignment below is saved for an existing row; an absent key
        // gets a new row instead.
        var row = db.Settings.FirstOrDefault(s => s.Key == definition.Key);
        if (row is null)
        {
            row = new SettingEntity { Key = definition.Key };
            db.Settings.Add(row);
        }

        row.Value = definition.Serialize(value);
        db.SaveChanges();
    }
}

public sealed class SettingEntity
{
    public string Key { get; set; } = "";
    public string? Value { get; set; }
}

internal sealed class SettingEntityConfiguration : IEntityTypeConfiguration<SettingEntity>
{
    public void Configure(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<SettingEntity> builder)
    {
        builder.ToTable("Settings");
        // Key is the primary key, so each key has at most one row, which the lookups above rely
        // on.
        builder.HasKey(e => e.Key);
        builder.Property(e => e.Key).IsRequired();
    }
}
