using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// Collects all records scheduled to be automatically modified if a specific Publisher
/// were to be removed (or somehow modify its relationship with the congregation), summarizing
/// the name of the group and gathering up all records that mention him, so they can have
/// the effect reflected before (or simultaneous with) the publisher's record itself being changed. </summary>
internal sealed record PublisherLinkEffects(int PublisherId, List<ServiceGroupEntity> Groups, List<InactiveGroupAssignmentEntity> Care, List<PrisonFacilityAssignmentEntity> Prison, List<OutsiderContactPeriodEntity> Outsiders)
{
    /// <summary>
    /// Collects all scheduled modifications as described by <see cref="PublisherLinkEffects"/>
    /// with record modifications restricted to a given time range (by default virtually everything).</summary>
    public static PublisherLinkEffects Find(CdmDbContext db, int publisherId, int fromYear, int? toYear = null, bool includeYearless = true)
    {
        // A null toYear means no upper bound, so every year from fromYear onward is matched.
        var lastYear = toYear ?? int.MaxValue;
        var Groups = db.ServiceGroups.Include(g => g.ServiceYear)
            .Where(g => g.ServiceYear.Year >= fromYear && g.ServiceYear.Year <= lastYear && (g.OverseerPublisherId == publisherId || g.AssistantPublisherId == publisherId))
            .ToList();

        var Care = db.InactiveGroupAssignments.Include(a => a.ServiceYear).Include(a => a.ServiceGroup)
            .Where(a => a.PublisherId == publisherId && a.ServiceYear.Year >= fromYear && a.ServiceYear.Year <= lastYear)
            .ToList();

        // Prison assignments carry no service year, so the year range cannot filter them; they are
        // either all included or, when includeYearless is false, none are.
        var Prison = includeYearless ? db.PrisonFacilityAssignments.Include(a => a.Facility).Where(a => a.PublisherId == publisherId).ToList() : [];

        // Only periods whose contact outcome is still unset are collected; periods with a recorded
        // result keep their responsible elder.
        var Outsiders = db.OutsiderContactPeriods.Include(p => p.Outsider)
            .Where(p => p.ResponsibleElderPublisherId == publisherId && p.ServiceYear >= fromYear && p.ServiceYear <= lastYear && p.ContactSucceeded == null).ToList();

        return new PublisherLinkEffects(publisherId, Groups, Care, Prison, Outsiders);
    }

    /// <summary>Describes each modifcation scheduled by it, expressing scope and date (when known) of each.</summary>
    public IReadOnlyList<TransferLink> Links
    {
        get
        {
            var links = new List<TransferLink>();
            // A group where the publisher is both overseer and assistant yields two links, one per
            // role, but appears only once in Groups.
            links.AddRange(Groups.Where(g => g.OverseerPublisherId == PublisherId)
                .Select(g => new TransferLink(TransferLinkKind.GroupOverseer, GroupNumber(g.Number), g.ServiceYear.Year)));
            links.AddRange(Groups.Where(g => g.AssistantPublisherId == PublisherId)
                .Select(g => new TransferLink(TransferLinkKind.GroupAssistant, GroupNumber(g.Number), g.ServiceYear.Year)));
            links.AddRange(Care.Select(a => new TransferLink(TransferLinkKind.InactiveCare, GroupNumber(a.ServiceGroup.Number), a.ServiceYear.Year)));
            links.AddRange(Prison.Select(a => new TransferLink(TransferLinkKind.PrisonAssignment, a.Facility?.Name ?? string.Empty, null)));
            links.AddRange(Outsiders.Select(p => new TransferLink(TransferLinkKind.OutsiderResponsible, p.Outsider?.FullName ?? string.Empty, p.ServiceYear)));
            return [.. links];
        }
    }

    /// <summary>Applies all collected changes to the given DB (not saved, must be done separately by the caller).</summary>
    public void Apply(CdmDbContext db, DateTime now)
    {
        foreach (var g in Groups)
        {
            // Each role is cleared only if it points at this publisher, so the other role on the
            // same group keeps its holder.
            if (g.OverseerPublisherId == PublisherId) g.OverseerPublisherId = null;
            if (g.AssistantPublisherId == PublisherId) g.AssistantPublisherId = null;
            // The timestamp is updated even when only one of the two roles changed.
            g.UpdatedAtUtc = now;
        }
        // Care and prison rows are deleted outright, unlike groups and outsider periods, which
        // keep their rows with the link set to null.
        db.InactiveGroupAssignments.RemoveRange(Care);
        db.PrisonFacilityAssignments.RemoveRange(Prison);
        foreach (var p in Outsiders)
        {
            p.ResponsibleElderPublisherId = null;
            p.UpdatedAtUtc = now;
        }
    }

    /// <summary>
    /// Invariant culture keeps group numbers free of culture-specific digit grouping or formatting.
    /// </summary>
    private static string GroupNumber(int number) => number.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
