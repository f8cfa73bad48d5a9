/*
 * Reads and changes the service-group layout of each service year through Entity Framework Core.
 * Every public method opens its own short-lived DbContext from the injected factory, so calls
 * share no tracked state and each one saves its own changes. ListGroups builds a read-only
 * snapshot: active publishers sit in their groups, inactive publishers sit under the group that
 * cares for them, the rest go to ungrouped or unassigned lists, and transferred publishers are
 * left out. The write methods create and delete groups, move a publisher's yearly card, set the
 * overseer and assistant roles, and assign inactive publishers. ImportGroupsFromYear copies a
 * whole year's layout into a year that has no groups yet, inside one transaction.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>Zarządzanie grupami służby w bazie: tworzenie i usuwanie grup, nadzorcy,
/// opieka nad nieczynnymi i przenoszenie głosicieli między grupami.</summary>
public sealed class DbGroupManagementService : IGroupManagementService
{
    /// <summary>
    /// Produces a fresh context for each operation; the service itself holds no other state.
    /// </summary>
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public DbGroupManagementService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public GroupManagementSnapshot ListGroups(int year)
    {
        using var db = _factory.CreateDbContext();
        // A missing year gives an empty snapshot here, while the write methods throw
        // GroupManagementException for the same case.
        var yearEntity = db.ServiceYears.AsNoTracking().FirstOrDefault(y => y.Year == year);
        if (yearEntity is null)
        {
            return GroupManagementSnapshot.Empty(year);
        }

        var groups = db.ServiceGroups.AsNoTracking()
            .Where(g => g.ServiceYearId == yearEntity.Id)
            .OrderBy(g => g.Number)
            .ToList();

        // Transferred publishers are excluded from every list built below.
        var transferredIds = PublisherTransferQueries.TransferredPublisherIds(db);

        // Inactive cards are not filtered by year and are filtered in memory after ToList. They
        // are keyed by PublisherId, so each publisher may have at most one inactive card or
        // ToDictionary throws.
        var inactiveByPublisher = db.InactiveCards.AsNoTracking()
            .Include(c => c.Publisher)
            .ToList()
            .Where(c => c.Publisher is not null && !transferredIds.Contains(c.PublisherId))
            .ToDictionary(c => c.PublisherId);

        var cards = db.ServiceYearCards.AsNoTracking()
            .Include(c => c.Publisher)
            .Where(c => c.ServiceYearId == yearEntity.Id)
            .ToList();

        // Active members only: a publisher with an inactive card appears only as inactive, even if
        // their yearly card still points at a group.
        var membersByGroup = cards
            .Where(c => c.ServiceGroupId is not null && c.Publisher is not null
                        && !inactiveByPublisher.ContainsKey(c.PublisherId)
                        && !transferredIds.Contains(c.PublisherId))
            .GroupBy(c => c.ServiceGroupId!.Value)
            .ToDictionary(
                g => g.Key,
                g => g.OrderBy(c => c.Publisher!.DisplayName, NameCollation.Comparer)
                    .Select(c => new GroupMemberView(
                        c.PublisherId, c.Publisher!.IdentityHash,
                        c.Publisher.DisplayName, c.Appointments, IsInactive: false))
                    .ToList());

        // Assignments of inactive publishers to caring groups, limited to this service year.
        var assignments = db.InactiveGroupAssignments.AsNoTracking()
            .Where(a => a.ServiceYearId == yearEntity.Id)
            .ToList();

        // Built from all of the year's assignments, including those whose publisher is no longer
        // in inactiveByPublisher; it only decides who counts as unassigned.
        var assignedPublisherIds = assignments.Select(a => a.PublisherId).ToHashSet();

        // Only assignments whose publisher is still inactive and not transferred are kept. The `is
        // var c` pattern always matches, so it just binds the card and the null! branch is never
        // taken.
        var inactiveByGroup = assignments
            .Where(a => inactiveByPublisher.ContainsKey(a.PublisherId))
            .GroupBy(a => a.ServiceGroupId)
            .ToDictionary(
                g => g.Key,
                g => g.Select(a => inactiveByPublisher[a.PublisherId] is var c
                        ? new GroupMemberView(c.PublisherId, c.Publisher!.IdentityHash,
                            c.Publisher.DisplayName, c.Appointments, IsInactive: true)
                        : null!)
                    .OrderBy(v => v.DisplayName, NameCollation.Comparer)
                    .ToList());

        // Groups keep their number order, and a group with no members gets empty lists. Overseer
        // and assistant are looked up among the active members only, so a stored id that is not
        // among them shows as null.
        var groupViews = groups.Select(g =>
        {
            var members = membersByGroup.TryGetValue(g.Id, out var m) ? m : [];
            var inactive = inactiveByGroup.TryGetValue(g.Id, out var inv) ? inv : [];
            var overseer = g.OverseerPublisherId is { } oid
                ? members.FirstOrDefault(v => v.PublisherId == oid)
                : null;
            var assistant = g.AssistantPublisherId is { } aid
                ? members.FirstOrDefault(v => v.PublisherId == aid)
                : null;
            return new ServiceGroupView(g.Id, g.Number, ServiceGroupNaming.Label(g.Number),
                overseer, assistant, members, inactive);
        }).ToList();

        // Active cards of this year that have no group.
        var ungrouped = cards
            .Where(c => c.ServiceGroupId is null && c.Publisher is not null
                        && !inactiveByPublisher.ContainsKey(c.PublisherId)
                        && !transferredIds.Contains(c.PublisherId))
            .OrderBy(c => c.Publisher!.DisplayName, NameCollation.Comparer)
            .Select(c => new GroupMemberView(c.PublisherId, c.Publisher!.IdentityHash,
                c.Publisher.DisplayName, c.Appointments, IsInactive: false))
            .ToList();

        // Inactive publishers with no assignment this year. The filter at the inactiveByPublisher
        // step guarantees Publisher is non-null.
        var inactiveUnassigned = inactiveByPublisher.Values
            .Where(c => !assignedPublisherIds.Contains(c.PublisherId))
            .OrderBy(c => c.Publisher.DisplayName, NameCollation.Comparer)
            .Select(c => new GroupMemberView(c.PublisherId, c.Publisher.IdentityHash,
                c.Publisher.DisplayName, c.Appointments, IsInactive: true))
            .ToList();

        return new GroupManagementSnapshot(year, groupViews, ungrouped, inactiveUnassigned);
    }

    public int CreateGroup(int year)
    {
        using var db = _factory.CreateDbContext();
        // Throws when the year row is missing; the group is never created without one.
        var yearEntity = db.ServiceYears.FirstOrDefault(y => y.Year == year)
            ?? throw new GroupManagementException($"Rok służbowy {year} nie istnieje.");

        var now = DateTime.UtcNow;
        var numbers = db.ServiceGroups
            .Where(g => g.ServiceYearId == yearEntity.Id)
            .Select(g => g.Number)
            .ToList()
            .ToHashSet();
        // Picks the lowest free positive number. For example, existing numbers {1, 2, 4} give 3,
        // and no groups give 1.
        var next = 1;
        while (numbers.Contains(next))
        {
            next++;
        }

        // The random GUID, formatted without dashes, makes each manual group's SourcePath
        // distinct.
        db.ServiceGroups.Add(new ServiceGroupEntity
        {
            ServiceYearId = yearEntity.Id,
            Number = next,
            // Marker ręcznej grupy.
            SourcePath = "#manual-" + Guid.NewGuid().ToString("N"),
            CreatedAtUtc = now, UpdatedAtUtc = now
        });
        db.SaveChanges();
        // Returns the group's number within the year, not its database id.
        return next;
    }

    /// <summary>
    /// Deletes a group without losing its members' yearly cards.
    /// </summary>
    public void DeleteGroup(int groupId)
    {
        using var db = _factory.CreateDbContext();
        var group = db.ServiceGroups.FirstOrDefault(g => g.Id == groupId)
            ?? throw new GroupManagementException($"Grupa (id {groupId}) nie istnieje.");

        // Członkowie wychodzą z grupy jako nieprzypisani (karta zostaje).
        foreach (var card in db.ServiceYearCards.IgnoreQueryFilters()
                     .Where(c => c.ServiceGroupId == groupId).ToList())
        {
            card.ServiceGroupId = null;
        }

        // Assignments that point at the group are removed rather than moved.
        var inactive = db.InactiveGroupAssignments
            .Where(a => a.ServiceGroupId == groupId).ToList();
        db.InactiveGroupAssignments.RemoveRange(inactive);
        // Saves the detached cards and removed assignments before the group row is removed and
        // saved in a second step.
        db.SaveChanges();

        db.ServiceGroups.Remove(group);
        db.SaveChanges();
    }

    /// <summary>
    /// publisherKey is matched against IdentityHash. A null targetGroupNumber moves the card out of
    /// any group.
    /// </summary>
    public void MoveMember(string publisherKey, int year, int? targetGroupNumber)
    {
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        using var db = _factory.CreateDbContext();

        var yearEntity = db.ServiceYears.FirstOrDefault(y => y.Year == year)
            ?? throw new GroupManagementException($"Rok służbowy {year} nie istnieje.");

        var publisher = db.Publishers.Include(p => p.Cards).ThenInclude(c => c.ServiceYear)
            .FirstOrDefault(p => p.IdentityHash == publisherKey)
            ?? throw new GroupManagementException("Głosiciel nie istnieje.");

        // Takes the publisher's card whose ServiceYear has the requested year; a publisher without
        // one cannot be moved.
        var card = publisher.Cards.FirstOrDefault(c => c.ServiceYear?.Year == year)
            ?? throw new GroupManagementException($"Głosiciel nie ma karty na rok służbowy {year}.");

        int? targetId = null;
        if (targetGroupNumber is int number)
        {
            // The group number is resolved within the same year, so group 2 of one year is never
            // taken for group 2 of another year.
            var group = db.ServiceGroups
                .FirstOrDefault(g => g.ServiceYearId == yearEntity.Id && g.Number == number)
                ?? throw new GroupManagementException($"Brak grupy {number} w roku służbowym {year}.");
            targetId = group.Id;
        }

        var previousId = card.ServiceGroupId;
        // Nothing changes and nothing is saved when the card is already there, for example null to
        // null, so UpdatedAtUtc is not touched.
        if (previousId == targetId)
        {
            return;
        }

        card.ServiceGroupId = targetId;

        // Głosiciel przestaje być członkiem poprzedniej grupy — nie może zostać
        // jej wyznaczonym nadzorcą ani asystentem.
        if (previousId is int previous)
        {
            var previousGroup = db.ServiceGroups.FirstOrDefault(g => g.Id == previous);
            if (previousGroup is not null)
            {
                if (previousGroup.OverseerPublisherId == publisher.Id)
                {
                    previousGroup.OverseerPublisherId = null;
                }
                if (previousGroup.AssistantPublisherId == publisher.Id)
                {
                    previousGroup.AssistantPublisherId = null;
                }
            }
        }

        // The change time is stamped on the publisher, not on the card or the group.
        publisher.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    /// <summary>
    /// Both role setters share SetRole and differ only in which column they write.
    /// </summary>
    public void SetOverseer(int groupId, int? publisherId) => SetRole(groupId, publisherId, overseer: true);

    public void SetAssistant(int groupId, int? publisherId) => SetRole(groupId, publisherId, overseer: false);

    /// <summary>
    /// A null groupId removes the publisher's assignment for the year, if there is one. Otherwise
    /// an existing assignment is updated in place, so each publisher has at most one assignment per
    /// year.
    /// </summary>
    public void AssignInactiveToGroup(int year, int publisherId, int? groupId)
    {
        using var db = _factory.CreateDbContext();
        var yearEntity = db.ServiceYears.FirstOrDefault(y => y.Year == year)
            ?? throw new GroupManagementException($"Rok służbowy {year} nie istnieje.");
        var now = DateTime.UtcNow;

        var existing = db.InactiveGroupAssignments
            .FirstOrDefault(a => a.ServiceYearId == yearEntity.Id && a.PublisherId == publisherId);

        if (groupId is int gid)
        {
            // The group must belong to the same year as the assignment.
            if (db.ServiceGroups.FirstOrDefault(g => g.Id == gid && g.ServiceYearId == yearEntity.Id) is null)
            {
                throw new GroupManagementException($"Grupa (id {gid}) nie istnieje w roku służbowym {year}.");
            }
            // Any inactive card counts, whatever its year.
            if (!db.InactiveCards.Any(ic => ic.PublisherId == publisherId))
            {
                throw new GroupManagementException("Pod opiekę grupy można przypisać tylko nieczynnego głosiciela.");
            }
            if (existing is null)
            {
                db.InactiveGroupAssignments.Add(new InactiveGroupAssignmentEntity
                {
                    ServiceYearId = yearEntity.Id, PublisherId = publisherId,
                    ServiceGroupId = gid, CreatedAtUtc = now, UpdatedAtUtc = now
                });
            }
            else
            {
                existing.ServiceGroupId = gid;
                existing.UpdatedAtUtc = now;
            }
        }
        else if (existing is not null)
        {
            db.InactiveGroupAssignments.Remove(existing);
        }

        // Also runs when nothing was added or removed, for example a null groupId with no existing
        // assignment.
        db.SaveChanges();
    }

    /// <summary>
    /// Returns the latest year before `year` that has at least one group. With groups in 2022 and
    /// 2024, year 2025 gives 2024 and year 2022 gives null, because Max over int? returns null on
    /// an empty set.
    /// </summary>
    public int? ResolvePreviousYearWithGroups(int year)
    {
        using var db = _factory.CreateDbContext();
        return db.ServiceGroups.AsNoTracking()
            .Join(db.ServiceYears.AsNoTracking(), g => g.ServiceYearId, y => y.Id, (g, y) => new { g, y })
            .Where(x => x.y.Year < year)
            .Max(x => (int?)x.y.Year);
    }

    public GroupImportResult ImportGroupsFromYear(int sourceYear, int targetYear)
    {
        // Checked before any database access.
        if (sourceYear == targetYear)
        {
            throw new GroupManagementException("Rok źródłowy i docelowy muszą być różne.");
        }

        using var db = _factory.CreateDbContext();
        var source = db.ServiceYears.FirstOrDefault(y => y.Year == sourceYear)
            ?? throw new GroupManagementException($"Rok służbowy {sourceYear} nie istnieje.");
        var target = db.ServiceYears.FirstOrDefault(y => y.Year == targetYear)
            ?? throw new GroupManagementException($"Rok służbowy {targetYear} nie istnieje.");

        // Import only fills an empty year; it never merges into existing groups.
        if (db.ServiceGroups.Any(g => g.ServiceYearId == target.Id))
        {
            throw new GroupManagementException(
                $"Rok służbowy {targetYear} ma już grupy — import jest możliwy tylko do roku bez grup.");
        }

        var now = DateTime.UtcNow;
        // The several SaveChanges calls below all run in this transaction. A throw before Commit
        // leaves it uncommitted, and disposing it rolls the work back.
        using var tx = db.Database.BeginTransaction();

        // 1) Grupy roku źródłowego.
        var sourceGroups = db.ServiceGroups.AsNoTracking()
            .Where(g => g.ServiceYearId == source.Id).OrderBy(g => g.Number).ToList();

        // 2) Grupy docelowe (bez nadzorstwa — ustalane w kroku 4).
        var newGroups = sourceGroups.ToDictionary(
            g => g.Id,
            g => new ServiceGroupEntity
            {
                ServiceYearId = target.Id, Number = g.Number,
                SourcePath = g.SourcePath, CreatedAtUtc = now, UpdatedAtUtc = now
            });
        db.ServiceGroups.AddRange(newGroups.Values);
        // This save gives the new groups the database Ids that step 3 writes into the cards.
        db.SaveChanges();

        // 3) Członkostwo — ten sam głosiciel (ten sam PublisherId) w roku docelowym.
        var inactivePublisherIds = db.InactiveCards.Select(c => c.PublisherId).ToHashSet();

        var sourceCards = db.ServiceYearCards.AsNoTracking()
            .Where(c => c.ServiceYearId == source.Id && c.ServiceGroupId != null)
            .Select(c => new { c.PublisherId, SourceGroupId = c.ServiceGroupId!.Value })
            .ToList();

        // Loaded with tracking so the ServiceGroupId changes below are saved at the end.
        var targetCards = db.ServiceYearCards.Include(c => c.Publisher)
            .Where(c => c.ServiceYearId == target.Id)
            .ToList()
            .Where(c => c.Publisher is not null)
            .ToDictionary(c => c.PublisherId);

        var imported = new Dictionary<int, int>();
        var skipped = 0;
        foreach (var link in sourceCards)
        {
            // Each grouped source card not carried over is counted as skipped.
            if (!targetCards.TryGetValue(link.PublisherId, out var card) // brak w roku docelowym
                || inactivePublisherIds.Contains(link.PublisherId))      // czynność wygasła → z listy nieczynnych
            {
                skipped++;
                continue;
            }
            var group = newGroups[link.SourceGroupId];
            card.ServiceGroupId = group.Id;
            card.Publisher!.UpdatedAtUtc = now;
            // Records publisher id → new group id, which step 4 uses to check where each person
            // ended up.
            imported[link.PublisherId] = group.Id;
        }

        // 4) Nadzorstwo: z grupy źródłowej odzwierciedlone tylko wtedy, gdy
        // wskazany nadzorca trafił do tej samej grupy docelowej.
        foreach (var group in sourceGroups)
        {
            var dest = newGroups[group.Id];
            // For example, if source group 3 had overseer 17 and publisher 17 was imported into
            // the new group 3, the role is copied. If 17 was skipped, the new group has no
            // overseer.
            if (group.OverseerPublisherId is int oid
                && imported.TryGetValue(oid, out var ogid) && ogid == dest.Id)
            {
                dest.OverseerPublisherId = oid;
            }
            if (group.AssistantPublisherId is int aid
                && imported.TryGetValue(aid, out var agid) && agid == dest.Id)
            {
                dest.AssistantPublisherId = aid;
            }
        }

        // 5) Nieczynni pod opieką grup — ci sami nieczynni głosiciele w roku docelowym.
        var inactiveAssignments = db.InactiveGroupAssignments.AsNoTracking()
            .Where(a => a.ServiceYearId == source.Id).ToList();
        var importedInactiveAssignments = 0;
        foreach (var a in inactiveAssignments)
        {
            // Copied only for publishers who are still inactive and whose group came from the
            // source year.
            if (inactivePublisherIds.Contains(a.PublisherId) && newGroups.TryGetValue(a.ServiceGroupId, out var g))
            {
                db.InactiveGroupAssignments.Add(new InactiveGroupAssignmentEntity
                {
                    ServiceYearId = target.Id, PublisherId = a.PublisherId,
                    ServiceGroupId = g.Id, CreatedAtUtc = now, UpdatedAtUtc = now
                });
                importedInactiveAssignments++;
            }
        }

        // Saves the card moves, roles and assignments together, then commits them with the new
        // groups.
        db.SaveChanges();
        tx.Commit();
        // MembersSkipped counts grouped source cards that were not imported.
        return new GroupImportResult(sourceYear, targetYear,
            GroupsCreated: newGroups.Count, MembersAssigned: imported.Count,
            MembersSkipped: skipped,
            InactiveAssigned: importedInactiveAssignments);
    }

    /// <summary>
    /// A null publisherId clears the chosen role without any membership check.
    /// </summary>
    private void SetRole(int groupId, int? publisherId, bool overseer)
    {
        using var db = _factory.CreateDbContext();
        var group = db.ServiceGroups.FirstOrDefault(g => g.Id == groupId)
            ?? throw new GroupManagementException($"Grupa (id {groupId}) nie istnieje.");

        if (publisherId is int pid)
        {
            // Nadzorcą lub asystentem może być tylko członek grupy, który nie jest
            // nieczynnym głosicielem.
            if (!db.ServiceYearCards.Any(c => c.ServiceGroupId == groupId && c.PublisherId == pid)
                || db.InactiveCards.Any(ic => ic.PublisherId == pid))
            {
                throw new GroupManagementException("Nadzorcą lub asystentem może być tylko członek grupy.");
            }
            if (overseer)
            {
                group.OverseerPublisherId = pid;
            }
            else
            {
                group.AssistantPublisherId = pid;
            }
        }
        else if (overseer)
        {
            group.OverseerPublisherId = null;
        }
        else
        {
            group.AssistantPublisherId = null;
        }

        // The group's change time is stamped even when a role is cleared.
        group.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }
}
