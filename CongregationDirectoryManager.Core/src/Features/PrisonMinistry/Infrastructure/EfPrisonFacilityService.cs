/*
 * Stores and reads the prison ministry data through EF Core: facilities, publishers from outside
 * the congregation, their assignments to facilities, inmates, and per-month counts for each
 * facility. Every public method creates its own short-lived context from the factory, so no
 * tracked state is carried from one call to the next. Write methods validate first: text is
 * trimmed by Normalize and required values must not be blank. They then check that referenced rows
 * exist, copy fields onto an entity with an Apply overload and save. Read methods load rows
 * without tracking, map them to domain records in memory and sort names with
 * NameCollation.Comparer. Coordinator changes run in a transaction, so clearing the other
 * coordinators and saving the change are committed together.
 */
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure;

/// <summary>
/// EF Core implementation of <see cref="IPrisonFacilityService"/>, backed by the
/// SQLite database (each method opens and closes a fresh context).
/// </summary>
public sealed class EfPrisonFacilityService : IPrisonFacilityService
{
    /// <summary>
    /// Upper bound for RequireMonth, so valid month ordinals run from 0 to 11.
    /// </summary>
    private const int MonthsInServiceYear = 12;

    /// <summary>
    /// Used only to create a fresh context at the start of each method, disposed by its using
    /// declaration.
    /// </summary>
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfPrisonFacilityService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    // ----- zakłady -------------------------------------------------------------

    /// <inheritdoc />
    public IReadOnlyList<PrisonFacility> ListFacilities()
    {
        using var db = _factory.CreateDbContext();
        // ToList runs first, so mapping and ordering happen in memory, where
        // NameCollation.Comparer can be applied to the mapped names.
        return [.. db.PrisonFacilities.AsNoTracking().ToList().Select(MapFacility).OrderBy(f => f.Name, NameCollation.Comparer)];
    }

    /// <inheritdoc />
    public PrisonFacility AddFacility(PrisonFacility facility)
    {
        ArgumentNullException.ThrowIfNull(facility);
        // RequireText trims the name and throws on null or whitespace, so "  North Unit " is
        // stored as "North Unit" and "   " is rejected before any database work.
        var name = RequireText(facility.Name, "Podaj nazwę zakładu.");

        using var db = _factory.CreateDbContext();
        var now = DateTime.UtcNow;
        // CreatedAtUtc is set only here; Apply stamps UpdatedAtUtc with the same now, so both
        // timestamps are equal on a new row.
        var entity = new PrisonFacilityEntity { CreatedAtUtc = now };
        // The with-copy carries the trimmed name into Apply without changing the caller's record.
        Apply(entity, facility with { Name = name }, now);
        db.PrisonFacilities.Add(entity);
        db.SaveChanges();
        // Mapped after SaveChanges, so the returned record carries the Id assigned on insert.
        return MapFacility(entity);
    }

    /// <inheritdoc />
    public void UpdateFacility(PrisonFacility facility)
    {
        ArgumentNullException.ThrowIfNull(facility);
        var name = RequireText(facility.Name, "Podaj nazwę zakładu.");

        using var db = _factory.CreateDbContext();
        // Loaded with tracking, so the changes Apply makes are picked up by SaveChanges;
        // CreatedAtUtc is left as stored.
        var entity = db.PrisonFacilities.FirstOrDefault(f => f.Id == facility.Id)
                     ?? throw FacilityMissing(facility.Id);
        Apply(entity, facility with { Name = name }, DateTime.UtcNow);
        db.SaveChanges();
    }

    /// <inheritdoc />
    public void DeleteFacility(int facilityId)
    {
        using var db = _factory.CreateDbContext();
        // ExecuteDelete sends a single DELETE straight to the database; an unknown id deletes
        // nothing and raises no error.
        db.PrisonFacilities.Where(f => f.Id == facilityId).ExecuteDelete();
    }

    // ----- głosiciele spoza zboru ---------------------------------------------

    /// <inheritdoc />
    public IReadOnlyList<ExternalPublisher> ListExternalPublishers()
    {
        using var db = _factory.CreateDbContext();
        return [.. db.ExternalPublishers.AsNoTracking()
            .ToList().Select(MapExternal)
            .OrderBy(p => p.DisplayName, NameCollation.Comparer)];
    }

    /// <inheritdoc />
    public ExternalPublisher AddExternalPublisher(ExternalPublisher person)
    {
        ArgumentNullException.ThrowIfNull(person);
        // Outside publishers need both a last and a first name; inmates, by contrast, need only a
        // last name.
        var (lastName, firstName) = RequireExternalName(person);

        using var db = _factory.CreateDbContext();
        var now = DateTime.UtcNow;
        var entity = new ExternalPublisherEntity { CreatedAtUtc = now };
        Apply(entity, person with { LastName = lastName, FirstName = firstName }, now);
        db.ExternalPublishers.Add(entity);
        db.SaveChanges();
        return MapExternal(entity);
    }

    /// <inheritdoc />
    public void UpdateExternalPublisher(ExternalPublisher person)
    {
        ArgumentNullException.ThrowIfNull(person);
        var (lastName, firstName) = RequireExternalName(person);

        using var db = _factory.CreateDbContext();
        var entity = db.ExternalPublishers.FirstOrDefault(p => p.Id == person.Id)
                     ?? throw new PrisonMinistryException($"Głosiciel spoza zboru (id {person.Id}) nie istnieje.");
        Apply(entity, person with { LastName = lastName, FirstName = firstName }, DateTime.UtcNow);
        db.SaveChanges();
    }

    /// <inheritdoc />
    public void DeleteExternalPublisher(int externalPublisherId)
    {
        using var db = _factory.CreateDbContext();
        db.ExternalPublishers.Where(p => p.Id == externalPublisherId).ExecuteDelete();
    }

    // ----- przypisania ---------------------------------------------------------

    /// <inheritdoc />
    public IReadOnlyList<FacilityAssignment> ListAssignments(int facilityId)
    {
        using var db = _factory.CreateDbContext();
        // IgnoreQueryFilters turns off the model's global query filters for this whole query,
        // includes too. The includes load the data MapAssignment needs for names and phones.
        // Descending order on IsCoordinator puts the coordinator first, and the rest follow by
        // name.
        return [.. db.PrisonFacilityAssignments.AsNoTracking().IgnoreQueryFilters()
            .Where(a => a.FacilityId == facilityId)
            .Include(a => a.Publisher)
            .ThenInclude(p => p!.Phones)
            .Include(a => a.ExternalPublisher)
            .ToList().Select(MapAssignment)
            .OrderByDescending(a => a.IsCoordinator)
            .ThenBy(a => a.DisplayName, NameCollation.Comparer)];
    }

    /// <inheritdoc />
    public IReadOnlyList<CongregationPublisherOption> ListCongregationPublishers(int serviceYear)
    {
        using var db = _factory.CreateDbContext();
        // serviceYear is the year number; the year row's Id is what the cards reference.
        var year = db.ServiceYears.AsNoTracking().FirstOrDefault(y => y.Year == serviceYear);
        if (year is null)
        {
            // An unknown year gives an empty list rather than an error.
            return [];
        }

        // Publishers with an inactive card or transferred away are not offered.
        var inactiveIds = db.InactiveCards.AsNoTracking().Select(c => c.PublisherId).ToHashSet();
        // Transferred publishers join the same exclusion set, so one Contains check filters out
        // both groups.
        inactiveIds.UnionWith(PublisherTransferQueries.TransferredPublisherIds(db));

        // Cards for the year are loaded with their publishers and then filtered in memory against
        // the hash set. DistinctBy keeps the first card when a publisher has more than one card in
        // the year, so each publisher is offered once.
        return
        [
            .. db.ServiceYearCards.AsNoTracking()
                .Where(c => c.ServiceYearId == year.Id)
                .Include(c => c.Publisher)
                .ToList()
                .Where(c => c.Publisher is not null && !inactiveIds.Contains(c.PublisherId))
                .Select(c => new CongregationPublisherOption(c.PublisherId, c.Publisher!.DisplayName))
                .DistinctBy(o => o.PublisherId)
                .OrderBy(o => o.DisplayName, NameCollation.Comparer),
        ];
    }

    /// <inheritdoc />
    public FacilityAssignment Assign(NewFacilityAssignment assignment)
    {
        ArgumentNullException.ThrowIfNull(assignment);
        // Exactly one holder must be given: (PublisherId 5, External null) passes, while both null
        // or both set make the two sides equal and throw.
        if ((assignment.PublisherId is null) == (assignment.ExternalPublisherId is null))
        {
            throw new PrisonMinistryException("Wybierz jednego głosiciela — ze zboru albo spoza zboru.");
        }

        // Checked before opening a context, since it needs only the input.
        if (assignment.IsCoordinator && assignment.ExternalPublisherId is not null)
        {
            throw CoordinatorMustBeMember();
        }

        using var db = _factory.CreateDbContext();
        // These existence checks run before the transaction, so a bad id fails without touching
        // any data.
        if (!db.PrisonFacilities.Any(f => f.Id == assignment.FacilityId))
        {
            throw FacilityMissing(assignment.FacilityId);
        }

        if (assignment.PublisherId is { } publisherId
            && !db.Publishers.Any(p => p.Id == publisherId))
        {
            throw new PrisonMinistryException("Głosiciel nie istnieje.");
        }

        if (assignment.ExternalPublisherId is { } externalId
            && !db.ExternalPublishers.Any(p => p.Id == externalId))
        {
            throw new PrisonMinistryException("Głosiciel spoza zboru nie istnieje.");
        }

        // Both ids are compared, and the unset side compares null to null, so this matches an
        // existing assignment of the same holder at the same facility.
        if (db.PrisonFacilityAssignments.Any(a => a.FacilityId == assignment.FacilityId
                                                  && a.PublisherId == assignment.PublisherId
                                                  && a.ExternalPublisherId == assignment.ExternalPublisherId))
        {
            throw new PrisonMinistryException("Ten głosiciel jest już przypisany do zakładu.");
        }

        // ClearCoordinator runs its UPDATE at once, outside the change tracker. If SaveChanges
        // throws, the transaction is disposed uncommitted and rolled back, so the flags are not
        // cleared without the new row.
        using var tx = db.Database.BeginTransaction();
        if (assignment.IsCoordinator)
        {
            ClearCoordinator(db, assignment.FacilityId, except: null);
        }

        var now = DateTime.UtcNow;
        var entity = new PrisonFacilityAssignmentEntity
        {
            FacilityId = assignment.FacilityId,
            PublisherId = assignment.PublisherId,
            ExternalPublisherId = assignment.ExternalPublisherId,
            PermitValidUntil = assignment.PermitValidUntil,
            IsCoordinator = assignment.IsCoordinator,
            CreatedAtUtc = now,
            UpdatedAtUtc = now,
        };
        db.PrisonFacilityAssignments.Add(entity);
        db.SaveChanges();
        tx.Commit();

        // Re-read through ListAssignments with a new context, so the result includes the display
        // name and phone loaded from the related rows.
        return ListAssignments(assignment.FacilityId).Single(a => a.Id == entity.Id);
    }

    /// <inheritdoc />
    public void UpdateAssignment(int assignmentId, DateOnly? permitValidUntil, bool isCoordinator)
    {
        using var db = _factory.CreateDbContext();
        var entity = db.PrisonFacilityAssignments.FirstOrDefault(a => a.Id == assignmentId)
                     ?? throw new PrisonMinistryException($"Przypisanie (id {assignmentId}) nie istnieje.");

        // Uses the stored holder, because the assignment's publisher cannot be changed here.
        if (isCoordinator && entity.ExternalPublisherId is not null)
        {
            throw CoordinatorMustBeMember();
        }

        using var tx = db.Database.BeginTransaction();
        // Other coordinators are cleared only when this assignment becomes coordinator; demoting
        // it or keeping the flag leaves the others untouched.
        if (isCoordinator && !entity.IsCoordinator)
        {
            ClearCoordinator(db, entity.FacilityId, except: entity.Id);
        }

        // A null date is stored as given, which clears any earlier permit date.
        entity.PermitValidUntil = permitValidUntil;
        entity.IsCoordinator = isCoordinator;
        entity.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
        tx.Commit();
    }

    /// <inheritdoc />
    public void RemoveAssignment(int assignmentId)
    {
        using var db = _factory.CreateDbContext();
        db.PrisonFacilityAssignments.Where(a => a.Id == assignmentId).ExecuteDelete();
    }

    // ----- osadzeni ------------------------------------------------------------

    /// <inheritdoc />
    public IReadOnlyList<Inmate> ListInmates(int facilityId)
    {
        using var db = _factory.CreateDbContext();
        // DisplayName belongs to the mapped Inmate, so sorting waits until after ToList and
        // MapInmate.
        return [.. db.PrisonInmates.AsNoTracking()
            .Where(i => i.FacilityId == facilityId)
            .ToList().Select(MapInmate)
            .OrderBy(i => i.DisplayName, NameCollation.Comparer)];
    }

    /// <inheritdoc />
    public Inmate AddInmate(Inmate inmate)
    {
        ArgumentNullException.ThrowIfNull(inmate);
        var lastName = RequireText(inmate.LastName, "Podaj nazwisko osadzonego.");

        using var db = _factory.CreateDbContext();
        if (!db.PrisonFacilities.Any(f => f.Id == inmate.FacilityId))
        {
            throw FacilityMissing(inmate.FacilityId);
        }

        // A null conductor id skips the check; otherwise it must be an assignment at this same
        // facility.
        RequireConductorOfFacility(db, inmate.StudyConductorAssignmentId, inmate.FacilityId);

        var now = DateTime.UtcNow;
        // FacilityId is written only at creation, because Apply does not copy it; this is also why
        // UpdateInmate checks the conductor against the stored facility.
        var entity = new PrisonInmateEntity { FacilityId = inmate.FacilityId, CreatedAtUtc = now };
        Apply(entity, inmate with { LastName = lastName }, now);
        db.PrisonInmates.Add(entity);
        db.SaveChanges();
        return MapInmate(entity);
    }

    /// <inheritdoc />
    public void UpdateInmate(Inmate inmate)
    {
        ArgumentNullException.ThrowIfNull(inmate);
        var lastName = RequireText(inmate.LastName, "Podaj nazwisko osadzonego.");

        using var db = _factory.CreateDbContext();
        var entity = db.PrisonInmates.FirstOrDefault(i => i.Id == inmate.Id)
                     ?? throw new PrisonMinistryException($"Osadzony (id {inmate.Id}) nie istnieje.");

        RequireConductorOfFacility(db, inmate.StudyConductorAssignmentId, entity.FacilityId);

        Apply(entity, inmate with { LastName = lastName }, DateTime.UtcNow);
        db.SaveChanges();
    }

    /// <inheritdoc />
    public void DeleteInmate(int inmateId)
    {
        using var db = _factory.CreateDbContext();
        db.PrisonInmates.Where(i => i.Id == inmateId).ExecuteDelete();
    }

    // ----- miesięczny raport ---------------------------------------------------

    /// <inheritdoc />
    public IReadOnlyList<FacilityMonthlyCount> ListMonthlyCounts(int facilityId, int serviceYear)
    {
        using var db = _factory.CreateDbContext();
        // Ordered by MonthOrdinal in the query; months with no stored row are simply absent from
        // the list.
        return [.. db.PrisonFacilityMonthlyCounts.AsNoTracking()
            .Where(c => c.FacilityId == facilityId && c.ServiceYear == serviceYear)
            .OrderBy(c => c.MonthOrdinal)
            .Select(c => new FacilityMonthlyCount(
                c.FacilityId, c.ServiceYear, c.MonthOrdinal,
                c.Interested, c.Publishers, c.Baptized, c.Note))];
    }

    /// <inheritdoc />
    public void SetMonthlyCount(FacilityMonthlyCount count)
    {
        ArgumentNullException.ThrowIfNull(count);
        // Ordinals outside 0 to 11 throw, so 12 and -1 are both rejected. Zero counts are allowed,
        // and only negative numbers throw.
        RequireMonth(count.MonthOrdinal);
        if (count.Interested < 0 || count.Publishers < 0 || count.Baptized < 0)
        {
            throw new PrisonMinistryException("Liczby osadzonych nie mogą być ujemne.");
        }

        using var db = _factory.CreateDbContext();
        if (!db.PrisonFacilities.Any(f => f.Id == count.FacilityId))
        {
            throw FacilityMissing(count.FacilityId);
        }

        var now = DateTime.UtcNow;
        // Upsert keyed on facility, year and month: a tracked existing row is updated, otherwise a
        // new one is added with its key fields and CreatedAtUtc.
        var entity = db.PrisonFacilityMonthlyCounts.FirstOrDefault(c =>
            c.FacilityId == count.FacilityId
            && c.ServiceYear == count.ServiceYear
            && c.MonthOrdinal == count.MonthOrdinal);
        if (entity is null)
        {
            entity = new PrisonFacilityMonthlyCountEntity
            {
                FacilityId = count.FacilityId,
                ServiceYear = count.ServiceYear,
                MonthOrdinal = count.MonthOrdinal,
                CreatedAtUtc = now,
            };
            db.PrisonFacilityMonthlyCounts.Add(entity);
        }

        entity.Interested = count.Interested;
        entity.Publishers = count.Publishers;
        entity.Baptized = count.Baptized;
        // A blank note is stored as null.
        entity.Note = Normalize(count.Note);
        entity.UpdatedAtUtc = now;
        db.SaveChanges();
    }

    /// <inheritdoc />
    public void ClearMonthlyCount(int facilityId, int serviceYear, int monthOrdinal)
    {
        using var db = _factory.CreateDbContext();
        // Deletes the single month row if present; clearing a month that has no row is a no-op.
        db.PrisonFacilityMonthlyCounts
            .Where(c => c.FacilityId == facilityId
                        && c.ServiceYear == serviceYear
                        && c.MonthOrdinal == monthOrdinal)
            .ExecuteDelete();
    }

    // ----- helpers -------------------------------------------------------------

    /// <summary>
    /// Only one coordinator per facility: clears the flag on every other assignment
    /// of the facility with a bulk update.
    /// </summary>
    private static void ClearCoordinator(CdmDbContext db, int facilityId, int? except) =>
        db.PrisonFacilityAssignments
            .Where(a => a.FacilityId == facilityId && a.IsCoordinator && a.Id != except)
            .ExecuteUpdate(s => s.SetProperty(a => a.IsCoordinator, false));

    /// <summary>
    /// Makes sure a study conductor, when one is given, refers to an assignment of the inmate's
    /// facility.
    /// </summary>
    private static void RequireConductorOfFacility(CdmDbContext db, int? assignmentId, int facilityId)
    {
        if (assignmentId is { } id
            && !db.PrisonFacilityAssignments.Any(a => a.Id == id && a.FacilityId == facilityId))
        {
            throw new PrisonMinistryException("Studium może prowadzić tylko głosiciel przypisany do tego zakładu.");
        }
    }

    private static void RequireMonth(int monthOrdinal)
    {
        // For example, 11 passes, while 12 and -1 throw.
        if (monthOrdinal is < 0 or >= MonthsInServiceYear)
        {
            throw new PrisonMinistryException($"Nieprawidłowy miesiąc roku służbowego ({monthOrdinal}).");
        }
    }

    /// <summary>
    /// The last name is checked first, so its message is the one shown when both names are blank.
    /// </summary>
    private static (string LastName, string FirstName) RequireExternalName(ExternalPublisher person) =>
        (RequireText(person.LastName, "Podaj nazwisko głosiciela."),
         RequireText(person.FirstName, "Podaj imię głosiciela."));

    /// <summary>
    /// Normalize turns null, empty or whitespace into null, which the ?? turns into the exception.
    /// </summary>
    private static string RequireText(string? value, string message) =>
        Normalize(value) ?? throw new PrisonMinistryException(message);

    /// <summary>
    /// Returns the exception rather than throwing it, so callers can use it in throw expressions
    /// after ??.
    /// </summary>
    private static PrisonMinistryException FacilityMissing(int facilityId) =>
        new($"Zakład (id {facilityId}) nie istnieje.");

    private static PrisonMinistryException CoordinatorMustBeMember() =>
        new("Opiekunem zakładu może być tylko głosiciel zboru.");

    /// <summary>
    /// Name is copied as given because callers have already trimmed and required it; every other
    /// text field goes through Normalize.
    /// </summary>
    private static void Apply(PrisonFacilityEntity e, PrisonFacility f, DateTime now)
    {
        e.Name = f.Name;
        e.Street = Normalize(f.Street);
        e.PostalCode = Normalize(f.PostalCode);
        e.City = Normalize(f.City);
        e.Phone = Normalize(f.Phone);
        e.Email = Normalize(f.Email);
        // A null contact is replaced by FacilityContact.Empty, so the field reads below do not
        // dereference null.
        var director = f.Director ?? FacilityContact.Empty;
        e.DirectorName = Normalize(director.Name);
        e.DirectorTitle = Normalize(director.Title);
        e.DirectorPhone = Normalize(director.Phone);
        e.DirectorEmail = Normalize(director.Email);
        var contact = f.ContactPerson ?? FacilityContact.Empty;
        e.ContactName = Normalize(contact.Name);
        e.ContactTitle = Normalize(contact.Title);
        e.ContactPhone = Normalize(contact.Phone);
        e.ContactEmail = Normalize(contact.Email);
        e.Notes = Normalize(f.Notes);
        e.UpdatedAtUtc = now;
    }

    /// <summary>
    /// Last and first names are copied unchanged because RequireExternalName has already normalized
    /// them.
    /// </summary>
    private static void Apply(ExternalPublisherEntity e, ExternalPublisher p, DateTime now)
    {
        e.LastName = p.LastName;
        e.FirstName = p.FirstName;
        e.HomeCongregation = Normalize(p.HomeCongregation);
        e.Phone = Normalize(p.Phone);
        e.Email = Normalize(p.Email);
        e.Notes = Normalize(p.Notes);
        e.UpdatedAtUtc = now;
    }

    private static void Apply(PrisonInmateEntity e, Inmate i, DateTime now)
    {
        // LastName comes in already trimmed; Gender, Status, State and the conductor id are copied
        // without further checks here.
        e.LastName = i.LastName;
        e.FirstName = Normalize(i.FirstName);
        e.Gender = i.Gender;
        e.Ward = Normalize(i.Ward);
        e.Status = i.Status;
        e.State = i.State;
        e.StateDate = i.State == InmateState.No ? null : i.StateDate; // date means nothing then
        e.StudyConductorAssignmentId = i.StudyConductorAssignmentId;
        e.Notes = Normalize(i.Notes);
        e.UpdatedAtUtc = now;
    }

    /// <summary>
    /// Always builds both contacts from the stored columns, so a contact left out on save comes
    /// back as a FacilityContact with null fields.
    /// </summary>
    private static PrisonFacility MapFacility(PrisonFacilityEntity e) => new(
        e.Id, e.Name, e.Street, e.PostalCode, e.City, e.Phone, e.Email,
        new FacilityContact(e.DirectorName, e.DirectorTitle, e.DirectorPhone, e.DirectorEmail),
        new FacilityContact(e.ContactName, e.ContactTitle, e.ContactPhone, e.ContactEmail),
        e.Notes);

    private static ExternalPublisher MapExternal(ExternalPublisherEntity e) => new(
        e.Id, e.LastName, e.FirstName, e.HomeCongregation, e.Phone, e.Email, e.Notes);

    /// <summary>
    /// Turns an assignment, together with its loaded publisher rows, into the record the ministry
    /// lists display.
    /// </summary>
    private static FacilityAssignment MapAssignment(PrisonFacilityAssignmentEntity e)
    {
        // Exactly one of the two holders is set.
        var displayName = e.ExternalPublisher is not null
            ? MapExternal(e.ExternalPublisher).DisplayName
            : e.Publisher?.DisplayName ?? string.Empty;

        // Only outside publishers have a home congregation; for congregation publishers it is
        // null.
        var homeCongregation = e.ExternalPublisher?.HomeCongregation;

        // A congregation publisher's phone is the one with the lowest Id. It is null if the
        // publisher has no phones or was not loaded.
        var phone = e.ExternalPublisher is not null
            ? e.ExternalPublisher.Phone
            : e.Publisher?.Phones
                .OrderBy(p => p.Id)
                .Select(p => p.Value)
                .FirstOrDefault();

        return new FacilityAssignment(
            e.Id, e.FacilityId, e.PublisherId, e.ExternalPublisherId,
            displayName, homeCongregation, phone,
            e.PermitValidUntil, e.IsCoordinator);
    }

    private static Inmate MapInmate(PrisonInmateEntity e) => new(
        e.Id, e.FacilityId, e.LastName, e.FirstName, e.Gender, e.Ward,
        e.Status, e.State, e.StateDate, e.StudyConductorAssignmentId, e.Notes);

    /// <summary>
    /// Null, empty or whitespace becomes null, and anything else is trimmed: " a b " becomes "a b".
    /// </summary>
    private static string? Normalize(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
