/*
 * Defines the EF Core context for the whole application, with one set per entity type across
 * publisher records, attendance, settings, circuit overseers, outsiders, documents and prison
 * ministry. Each property calls Set<T>() when it is read, so queries and added entities go through
 * the same tracked context, and one SaveChanges writes them together. The model is built on first
 * use from configuration classes found by an assembly scan. The options passed to the constructor
 * choose the provider and the connection.
 */
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;


namespace CongregationDirectoryManager.Core.Shared.Persistence;

/// <summary>
/// Owns every feature's tables in one SQLite database, so changes across features can be saved
/// together in a single SaveChanges call.
/// </summary>
public sealed class CdmDbContext(DbContextOptions<CdmDbContext> options) : DbContext(options)
{
    /// <summary>
    /// Set&lt;T&gt;() returns the context's cached set, so these properties need no backing fields;
    /// an entity type is mapped only if a configuration or convention registers it.
    /// </summary>
    public DbSet<PublisherEntity>      Publishers      => Set<PublisherEntity>();
    /// <summary>
    /// Because these are public DbSet properties on the context, EF Core conventions include each
    /// entity type in the model. Unless a configuration calls ToTable, the table is named after the
    /// property, so this one is "ServiceYears".
    /// </summary>
    public DbSet<ServiceYearEntity>    ServiceYears    => Set<ServiceYearEntity>();
    public DbSet<ServiceYearCardEntity> ServiceYearCards => Set<ServiceYearCardEntity>();
    public DbSet<MonthlyRecordEntity>  MonthlyRecords  => Set<MonthlyRecordEntity>();
    public DbSet<ServiceGroupEntity>   ServiceGroups   => Set<ServiceGroupEntity>();
    public DbSet<InactiveGroupAssignmentEntity> InactiveGroupAssignments => Set<InactiveGroupAssignmentEntity>();
    public DbSet<PioneerAnalysisEntity> PioneerAnalyses => Set<PioneerAnalysisEntity>();
    public DbSet<InactiveCardEntity>  InactiveCards    => Set<InactiveCardEntity>();
    public DbSet<PublisherTransferEntity> PublisherTransfers => Set<PublisherTransferEntity>();
    public DbSet<InactiveMonthlyRecordEntity> InactiveMonthlyRecords => Set<InactiveMonthlyRecordEntity>();
    public DbSet<PublisherCacheEntity> PublisherCache => Set<PublisherCacheEntity>();
    public DbSet<MonthlyServiceSupplementEntity> MonthlyServiceSupplements => Set<MonthlyServiceSupplementEntity>();
    /// <summary>
    /// With no ToTable override, the table name follows this property, so it is
    /// "MeetingAttendance", as it is "PublisherCache" above, rather than a plural of the entity
    /// name. Renaming the property changes the table EF Core expects.
    /// </summary>
    public DbSet<MeetingAttendanceEntity> MeetingAttendance => Set<MeetingAttendanceEntity>();
    public DbSet<MonthlyAttendanceOverrideEntity> MonthlyAttendanceOverrides => Set<MonthlyAttendanceOverrideEntity>();
    public DbSet<SettingEntity> Settings => Set<SettingEntity>();
    public DbSet<CircuitOverseerEntity> CircuitOverseers => Set<CircuitOverseerEntity>();
    public DbSet<OutsiderEntity> Outsiders => Set<OutsiderEntity>();
    public DbSet<OutsiderContactPeriodEntity> OutsiderContactPeriods => Set<OutsiderContactPeriodEntity>();
    /// <summary>
    /// The Document sets below share this context with the other features' sets, so rows added to
    /// several of them are written by one SaveChanges. EF Core runs that call in a single
    /// transaction when the provider supports it.
    /// </summary>
    public DbSet<DocumentEntity> Documents => Set<DocumentEntity>();
    public DbSet<DocumentPageEntity> DocumentPages => Set<DocumentPageEntity>();
    public DbSet<TagEntity> Tags => Set<TagEntity>();
    public DbSet<DocumentTagEntity> DocumentTags => Set<DocumentTagEntity>();
    public DbSet<DocumentPublisherEntity> DocumentPublishers => Set<DocumentPublisherEntity>();
    public DbSet<DocumentOutsiderEntity> DocumentOutsiders => Set<DocumentOutsiderEntity>();
    public DbSet<DocumentFacilityEntity> DocumentFacilities => Set<DocumentFacilityEntity>();
    public DbSet<PrisonFacilityEntity> PrisonFacilities => Set<PrisonFacilityEntity>();
    public DbSet<ExternalPublisherEntity> ExternalPublishers => Set<ExternalPublisherEntity>();
    public DbSet<PrisonFacilityAssignmentEntity> PrisonFacilityAssignments => Set<PrisonFacilityAssignmentEntity>();
    public DbSet<PrisonInmateEntity> PrisonInmates => Set<PrisonInmateEntity>();
    public DbSet<PrisonFacilityMonthlyCountEntity> PrisonFacilityMonthlyCounts => Set<PrisonFacilityMonthlyCountEntity>();

    /// <summary>
    /// EF Core calls this once per context type, when the model is first needed, and caches the
    /// model for later instances. Configuration classes are therefore read at that first use, not
    /// for each context instance.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Picks up every IEntityTypeConfiguration in the Core assembly. A configuration placed in
        // another assembly is never applied, and its entity's schema would then come from
        // conventions alone.
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(CdmDbContext).Assembly);
    }
}
