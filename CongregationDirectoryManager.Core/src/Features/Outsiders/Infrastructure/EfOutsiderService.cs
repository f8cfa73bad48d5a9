/*
 * Keeps a lasting roster of people in the database through EF Core, with contact-period rows for
 * each service year, and offers listing, editing and bulk-deadline operations on them. Each public
 * method opens its own context from the injected factory and disposes it on return, so calls share
 * no tracked entities. List joins each person with periods 1 and 2 of one year and shows a
 * default-deadline placeholder where a row is missing. UpdatePeriod and SetPeriodDeadline create
 * period rows on demand. ListElders supplies the candidates for a period's responsible elder.
 */
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

/// <summary>
/// Постоянный список участников + окна контактов.
/// Персона хранит ФИО, дату снятия, заметки и контакты; данные окна — в строке периода служебного года.
/// Снятие — RemovalDate. Дедлайн окна хранится в строке периода и редактируется; у новых строк подставляется
/// ContactWindow.DefaultDeadline. Ответственный старейшина — PublisherEntity с признаком Старейшина в карточке года,
/// кроме неактивных (PublisherTransferQueries.TransferredPublisherIds + InactiveCardEntity).
/// </summary>
public sealed class EfOutsiderService : IOutsiderService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfOutsiderService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    /// <summary>
    /// Loads every person with all their period rows and each row's elder into memory. It then
    /// picks periods 1 and 2 of the requested year and sorts in memory, which is what lets the
    /// custom NameCollation comparer be used.
    /// </summary>
    public IReadOnlyList<OutsiderRow> List(int serviceYear)
    {
        using var db = _factory.CreateDbContext();
        return db.Outsiders.AsNoTracking()
            .Include(o => o.Periods).ThenInclude(p => p.ResponsibleElder)
            .ToList()
            .Select(p => new OutsiderRow(
                MapPerson(p),
                MapPeriod(Find(p, serviceYear, 1), p.Id, serviceYear, 1),
                MapPeriod(Find(p, serviceYear, 2), p.Id, serviceYear, 2)))
            .OrderBy(r => r.Person.FullName, NameCollation.Comparer)
            .ToList();
    }

    public IReadOnlyList<ElderOption> ListElders(int serviceYear)
    {
        using var db = _factory.CreateDbContext();
        // An unknown service year yields an empty list rather than an exception.
        var yearEntity = db.ServiceYears.AsNoTracking().FirstOrDefault(y => y.Year == serviceYear);
        if (yearEntity is null) return Array.Empty<ElderOption>();

        // Excluded publishers are the union of those with an inactive card and those the transfer
        // query reports.
        var inactiveIds = db.InactiveCards.AsNoTracking().Select(c => c.PublisherId).ToHashSet();
        inactiveIds.UnionWith(PublisherTransferQueries.TransferredPublisherIds(db));

        // Rows are materialized before filtering, so the appointment flag test and the HashSet
        // lookup run in memory. DistinctBy keeps the first card when a publisher has several cards
        // in the year.
        return db.ServiceYearCards.AsNoTracking()
            .Where(c => c.ServiceYearId == yearEntity.Id)
            .Include(c => c.Publisher)
            .ToList()
            .Where(c => c.Publisher is not null
                        && c.Appointments.HasFlag(JwPdfManagement.Documents.S21.AppointmentType.Elder)
                        && !inactiveIds.Contains(c.PublisherId))
            .Select(c => new ElderOption(c.PublisherId, c.Publisher!.DisplayName))
            .DistinctBy(o => o.PublisherId)
            .OrderBy(o => o.DisplayName, NameCollation.Comparer)
            .ToList();
    }

    public Outsider AddPerson(int serviceYear, NewOutsider person)
    {
        ArgumentNullException.ThrowIfNull(person);
        using var db = _factory.CreateDbContext();
        // An elder id that matches no publisher is stored as null instead.
        int? elderId = person.ResponsibleElderPublisherId is { } rid && db.Publishers.Any(p => p.Id == rid)
            ? rid : null;
        // The person and both new period rows share one timestamp.
        var now = DateTime.UtcNow;
        var entity = new OutsiderEntity
        {
            FullName = (person.FullName ?? "").Trim(),
            RemovalDate = person.RemovalDate,
            Notes = Normalize(person.Notes),
            ContactInfo = Normalize(person.ContactInfo),
            CreatedAtUtc = now,
            UpdatedAtUtc = now
        };
        // Both periods of the given year are created up front with the same elder. A null deadline
        // falls back to the default in NewPeriod.
        entity.Periods.Add(NewPeriod(serviceYear, 1, now, person.Period1Deadline, elderId));
        entity.Periods.Add(NewPeriod(serviceYear, 2, now, person.Period2Deadline, elderId));
        db.Outsiders.Add(entity);
        db.SaveChanges();
        // Mapped after SaveChanges, so the returned Id is the key assigned on save.
        return MapPerson(entity);
    }

    // Снятие — через дату (RemovalDate), не через мягкое удаление.
    public void UpdatePerson(Outsider person)
    {
        ArgumentNullException.ThrowIfNull(person);
        using var db = _factory.CreateDbContext();
        // An unknown id is ignored silently. Period rows are not touched here.
        var e = db.Outsiders.FirstOrDefault(o => o.Id == person.Id);
        if (e is null) return;
        e.FullName = (person.FullName ?? "").Trim();
        e.RemovalDate = person.RemovalDate;
        e.Notes = Normalize(person.Notes);
        e.ContactInfo = Normalize(person.ContactInfo);
        e.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    public void UpdatePeriod(OutsiderPeriod period)
    {
        ArgumentNullException.ThrowIfNull(period);
        using var db = _factory.CreateDbContext();
        // Acts as an upsert keyed by person, service year and period. A period whose person does
        // not exist is ignored.
        if (!db.Outsiders.Any(o => o.Id == period.OutsiderId)) return;
        var entity = db.OutsiderContactPeriods.FirstOrDefault(p =>
            p.OutsiderId == period.OutsiderId && p.ServiceYear == period.ServiceYear && p.Period == period.Period);
        var now = DateTime.UtcNow;
        if (entity is null)
        {
            entity = new OutsiderContactPeriodEntity
            {
                OutsiderId = period.OutsiderId,
                ServiceYear = period.ServiceYear,
                Period = period.Period,
                CreatedAtUtc = now
            };
            db.OutsiderContactPeriods.Add(entity);
        }
        entity.ResponsibleElderPublisherId = period.ResponsibleElderPublisherId;
        entity.ContactSucceeded = period.ContactSucceeded;
        entity.ContactDate = period.ContactDate;
        entity.AdditionalInfo = Normalize(period.AdditionalInfo);
        entity.Deadline = period.Deadline;
        entity.DeadlineIsManual = period.DeadlineIsManual;
        entity.UpdatedAtUtc = now;
        db.SaveChanges();
    }

    public void Delete(int personId)
    {
        using var db = _factory.CreateDbContext();
        var e = db.Outsiders.FirstOrDefault(o => o.Id == personId);
        if (e is null) return;
        e.IsDeleted = true;
        e.DeletedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    /// <summary>
    /// Returns how many rows were changed or created. Example with overrideManual false: A has a
    /// manual row, B already has this deadline with no manual flag, and C has no row. A and B are
    /// skipped, C gets a new row, and the result is 1. With overrideManual true, A is also
    /// overwritten and the result is 2.
    /// </summary>
    public int SetPeriodDeadline(int serviceYear, int period, DateOnly deadline, bool overrideManual)
    {
        using var db = _factory.CreateDbContext();
        var now = DateTime.UtcNow;
        var allIds = db.Outsiders.Select(o => o.Id).ToList();
        // ToDictionary assumes at most one row per person for this year and period. A duplicate
        // makes it throw.
        var existing = db.OutsiderContactPeriods
            .Where(p => p.ServiceYear == serviceYear && p.Period == period)
            .ToList()
            .ToDictionary(p => p.OutsiderId);
        int affected = 0;
        foreach (var id in allIds)
        {
            if (existing.TryGetValue(id, out var p))
            {
                if (!overrideManual && p.DeadlineIsManual) continue;
                // An unchanged automatic row is not counted, so repeating the same call returns 0
                // and saves nothing.
                if (p.Deadline == deadline && !p.DeadlineIsManual) continue;
                p.Deadline = deadline;
                // Setting a deadline here always clears the manual flag, including on rows that
                // were overridden.
                p.DeadlineIsManual = false;
                p.UpdatedAtUtc = now;
            }
            else
            {
                var np = NewPeriod(serviceYear, period, now, deadline);
                np.OutsiderId = id;
                db.OutsiderContactPeriods.Add(np);
            }
            affected++;
        }
        if (affected > 0) db.SaveChanges();
        return affected;
    }

    /// <summary>
    /// Returns null when the person has no row for that year and period.
    /// </summary>
    private static OutsiderContactPeriodEntity? Find(OutsiderEntity p, int serviceYear, int period) =>
        p.Periods.FirstOrDefault(x => x.ServiceYear == serviceYear && x.Period == period);

    /// <summary>Строка периода окна. Если дедлайн не задан — ContactWindow.DefaultDeadline.</summary>
    private static OutsiderContactPeriodEntity NewPeriod(int serviceYear, int period, DateTime now,
        DateOnly? deadline = null, int? responsibleElderId = null) => new()
    {
        ServiceYear = serviceYear,
        Period = period,
        ResponsibleElderPublisherId = responsibleElderId,
        Deadline = deadline ?? ContactWindow.DefaultDeadline(serviceYear, period),
        DeadlineIsManual = false,
        CreatedAtUtc = now,
        UpdatedAtUtc = now
    };

    private static Outsider MapPerson(OutsiderEntity e) =>
        new(e.Id, e.FullName, e.RemovalDate, e.Notes, e.ContactInfo);

    /// <summary>Отсутствующая строка периода считается синтетически пустой,
    /// но всегда с дедлайном по умолчанию.</summary>
    private static OutsiderPeriod MapPeriod(OutsiderContactPeriodEntity? e, int personId, int serviceYear, int period)
    {
        // A stored row whose Deadline is null still reports the default deadline. Its
        // DeadlineIsManual flag is kept as stored.
        if (e is not null)
        {
            return new OutsiderPeriod(e.OutsiderId, e.ServiceYear, e.Period,
                e.ResponsibleElderPublisherId, e.ResponsibleElder?.DisplayName,
                e.ContactSucceeded, e.ContactDate, e.AdditionalInfo,
                e.Deadline ?? ContactWindow.DefaultDeadline(serviceYear, period), e.DeadlineIsManual);
        }
        // The placeholder is built from the caller's person id and is never saved. The elder, the
        // contact result, the contact date and the additional info are all null.
        return new OutsiderPeriod(personId, serviceYear, period,
            null, null, null, null, null,
            ContactWindow.DefaultDeadline(serviceYear, period), false);
    }

    /// <summary>
    /// Whitespace-only text becomes null, and anything else is trimmed. For example, "  note "
    /// becomes "note".
    /// </summary>
    private static string? Normalize(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
