using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// EF-backed side store for the publisher-independent contact info (AD-6): the
/// <c>ContactInfoStore</c> feature's port implemented through the shared database
/// connection (AD-13). Contact rows live in their own tables; the row is keyed by the
/// publisher's opaque key.
/// </summary>
public sealed class EfContactInfoStore : IContactInfoStore
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    /// <summary>Creates the store over its database factory.</summary>
    public EfContactInfoStore(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    /// <summary>
    /// The contact info for <paramref name="publisher"/>, or <see cref="ContactInfo.Empty"/>
    /// when it has none yet.
    /// </summary>
    public ContactInfo Get(Publisher publisher)
    {
        ArgumentNullException.ThrowIfNull(publisher);

        using var context = _factory.CreateDbContext();
        var entity = context.Publishers
            .AsNoTracking()
            .Include(p => p.Phones)
            .Include(p => p.Emails)
            .Include(p => p.EmergencyContacts)
            .FirstOrDefault(p => p.IdentityHash == publisher.Key);

        // A missing publisher row reads as empty contact info rather than failing.
        return entity is null ? ContactInfo.Empty : PublisherMapper.ToContactInfo(entity);
    }

    /// <summary>
    /// Persists <paramref name="info"/> for <paramref name="publisher"/> — the address, the
    /// phone lists, the email lists, and the emergency contacts — replacing what is stored
    /// (<c>ContactInfoStore.EditContactInfo</c>, AD-6).
    /// </summary>
    public void Save(Publisher publisher, ContactInfo info)
    {
        ArgumentNullException.ThrowIfNull(publisher);
        ArgumentNullException.ThrowIfNull(info);

        using var context = _factory.CreateDbContext();
        // The entity is tracked and all three collections are loaded, so ReplaceAll clears the
        // stored children. Unloaded lists would be empty and keep the old rows.
        var entity = context.Publishers
            .Include(p => p.Phones)
            .Include(p => p.Emails)
            .Include(p => p.EmergencyContacts)
            .FirstOrDefault(p => p.IdentityHash == publisher.Key)
            ?? throw new InvalidOperationException(
                $"Cannot save contact info: publisher {publisher.Key} not found.");

        entity.Address = info.Address;
        // Every list is rebuilt, not matched. An empty array clears it, and unchanged values still
        // become new entries.
        ReplaceAll(entity.Phones, info.Phones, value => new ContactPhoneEntity { Value = value });
        ReplaceAll(entity.Emails, info.Emails, value => new ContactEmailEntity { Value = value });
        ReplaceAll(entity.EmergencyContacts, info.EmergencyContacts, contact => new EmergencyContactEntity
        {
            Name = contact.Name,
            Phone = contact.Phone,
        });
        entity.UpdatedAtUtc = DateTime.UtcNow;

        // A single SaveChanges commits the address, the lists and the timestamp together.
        context.SaveChanges();
    }

    private static void ReplaceAll<TSource, TEntry>(
        List<TEntry> target, System.Collections.Immutable.ImmutableArray<TSource> source, Func<TSource, TEntry> map)
    {
        target.Clear();
        foreach (var item in source)
            target.Add(map(item));
    }
}
