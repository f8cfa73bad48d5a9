/*
 * Tests the prison ministry feature through its view models and EfPrisonFacilityService, each test
 * on a fresh migrated SQLite file. Page builds the facilities view model with DefaultsProxy fakes
 * for dialogs, documents and status, a fixed clock and a fixed active year, so commands run
 * without UI or real time. Results are checked in the page's rows and hints and also directly
 * through the service. The domain rules covered are duplicate and coordinator checks on
 * assignments, inmate validation, counting inmates by status, permit state by days left, duplicate
 * facility names and tag seeding when the ministry is switched on.
 */
using System.Reflection;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Xunit;

namespace CongregationDirectoryManager.Tests.Prison;

public sealed class PrisonMinistryTests : IDisposable
{
    /// <summary>
    /// The folder belongs to this test instance; the database lives inside it and Dispose removes
    /// both.
    /// </summary>
    private readonly string _directory = Directory.CreateTempSubdirectory("cdm-prison-").FullName;
    private readonly CdmDbContextFactory _factory;
    private readonly EfPrisonFacilityService _service;

    public PrisonMinistryTests()
    {
        // Pooling is off so the file is not held open when Dispose deletes the folder.
        _factory = new CdmDbContextFactory($"Data Source={Path.Combine(_directory, "cdm.db")};Pooling=False");
        _factory.EnsureMigrated();
        _service = new EfPrisonFacilityService(_factory);
    }

    public void Dispose() => Directory.Delete(_directory, recursive: true);

    [Fact]
    public void FacilityIsAddedEditedSearchedAndDeleted()
    {
        var page = Page();
        page.AddFacilityCommand.Execute(null);
        var form = Assert.IsType<FacilityFormViewModel>(page.ActiveForm);
        // The padded name checks that saving trims it.
        form.Name = " ZK Łódź ";
        form.City = "Łódź";
        form.Director.Name = "Jan Kowalski";
        form.SaveCommand.Execute(null);
        // A successful save closes the form.
        Assert.Null(page.ActiveForm);
        Assert.Equal("ZK Łódź", Assert.Single(page.Rows).Name);

        // Run with null, so it acts on the page's current facility, here the only one added.
        page.EditFacilityCommand.Execute(null);
        ((FacilityFormViewModel)page.ActiveForm!).ContactPerson.Phone = "600 100 200";
        page.ActiveForm!.SaveCommand.Execute(null);
        var stored = Assert.Single(_service.ListFacilities());
        // Director and contact person are separate contact records; the edit must keep the first
        // and store the second.
        Assert.Equal(("Jan Kowalski", "600 100 200"), (stored.Director.Name, stored.ContactPerson.Phone));

        // The term differs in case and lacks diacritics yet still matches, so search folds both; a
        // term matching nothing shows the no-match hint.
        page.Search = "lodz";
        Assert.Single(page.Rows);
        page.Search = "Sztum";
        Assert.True(page.ShowNoMatchHint);
        // The search is cleared before deleting; with no facilities left, the empty-list hint
        // shows.
        page.Search = "";
        page.DeleteFacilityCommand.Execute(null);
        Assert.Empty(_service.ListFacilities());
        Assert.True(page.ShowNoFacilitiesHint);
    }

    [Fact]
    public void InmatesAreAddedEditedAndFilteredByScopeAndStatus()
    {
        // The facility is added through the service before Page loads, so the page starts with it.
        _service.AddFacility(Facility("ZK Sztum"));
        var page = Page();
        page.AddInmateCommand.Execute(null);
        var form = Assert.IsType<InmateFormViewModel>(page.ActiveForm);
        form.LastName = "Nowak";
        form.IsPublisher = true;
        form.SaveCommand.Execute(null);

        page.EditInmateCommand.Execute(Assert.Single(page.Inmates));
        form = (InmateFormViewModel)page.ActiveForm!;
        // A released inmate needs a state date, so saving is blocked until one is set.
        form.IsReleased = true;
        Assert.False(form.CanSave);
        form.StateDate = new DateTime(2026, 1, 10);
        form.SaveCommand.Execute(null);
        // The released inmate leaves the default scope, leaving that list empty.
        Assert.True(page.ShowNoInmatesHint);

        // IsScopeOut lists inmates no longer in the facility; the DateTime from the form is stored
        // as a DateOnly.
        page.IsScopeOut = true;
        var inmate = Assert.Single(page.Inmates).Inmate;
        Assert.Equal((InmateStatus.Publisher, new DateOnly(2026, 1, 10)), (inmate.Status, inmate.StateDate));
        // With only the Interested filter on, the publisher is hidden; adding the Publishers
        // filter shows it again.
        page.FilterInterested = true;
        Assert.Empty(page.Inmates);
        page.FilterPublishers = true;
        Assert.Single(page.Inmates);
    }

    [Fact]
    public void PublishersAreAssignedAndRemovedAndExternalOnesEdited()
    {
        // withCard gives this publisher a service-year card in 2026, the year the page's fixed
        // provider reports.
        SeedPublisher("Nowak Jan", withCard: true);
        _service.AddFacility(Facility("ZK Wronki"));
        var page = Page();
        page.AssignPublisherCommand.Execute(null);
        var form = Assert.IsType<AssignmentFormViewModel>(page.ActiveForm);
        // Index 1 is the seeded publisher; once it is assigned, the next form offers only the
        // single entry at index 0.
        form.SelectedCongregation = form.CongregationOptions[1];
        form.IsCoordinator = true;
        // The permit ends 17 days after the fixed clock's day, inside the 0 to 30 window, so the
        // assignment is flagged as expiring below.
        form.PermitValidUntil = new DateTime(2026, 2, 1);
        form.SaveCommand.Execute(null);

        page.AssignPublisherCommand.Execute(null);
        form = (AssignmentFormViewModel)page.ActiveForm!;
        Assert.Single(form.CongregationOptions);
        form.IsExternalSource = true;
        form.SelectedExternal = form.ExternalOptions[^1];
        form.NewLastName = "Wiśniewski";
        form.NewFirstName = "Adam";
        form.SaveCommand.Execute(null);
        var row = page.SelectedRow!;
        // Both assignments are listed in this order, with only the congregation publisher as
        // coordinator.
        Assert.Equal(["Nowak Jan", "Wiśniewski Adam"], row.Assignments.Select(a => a.DisplayName));
        Assert.Equal("Nowak Jan", row.Coordinator!.DisplayName);
        Assert.True(row.Assignments[0].IsPermitExpiring);

        // A second view model over the same service sees the external publisher added through the
        // page.
        var externals = new ExternalPublishersViewModel(_service, Fake<IDialogService>(), Fake<IStatusReporter>());
        externals.Load();
        externals.StartEditCommand.Execute(Assert.Single(externals.Rows));
        externals.DraftPhone = "601 000 000";
        externals.SaveCommand.Execute(null);
        externals.StartAddCommand.Execute(null);
        externals.DraftLastName = "Zieliński";
        externals.DraftFirstName = "Piotr";
        externals.SaveCommand.Execute(null);
        // An external publisher with no phone shows a dash, and one with no facility shows the
        // localized not-assigned text.
        Assert.Equal([("Wiśniewski Adam", "601 000 000", "ZK Wronki"), ("Zieliński Piotr", "—", Core.Localization.Strings.PrisonExternalNotAssigned)],
            externals.Rows.Select(r => (r.DisplayName, r.PhoneText, r.FacilitiesText)));

        // Removing entry 1 removes the external assignment and keeps the congregation one.
        page.RemoveAssignmentCommand.Execute(row.Assignments[1]);
        Assert.Single(page.SelectedRow!.Assignments);
    }

    [Fact]
    public void MonthlyCountsAreEnteredAndFilledFromTheList()
    {
        var facility = _service.AddFacility(Facility("ZK Wronki"));
        _service.AddInmate(Inmate(facility.Id, "A", InmateStatus.Interested, InmateState.InFacility));
        _service.AddInmate(Inmate(facility.Id, "B", InmateStatus.Baptized, InmateState.InFacility));
        var page = Page();
        // The MonthlyRows index is the month ordinal; row 0 is stored with MonthOrdinal 0.
        var september = page.MonthlyRows[0];
        september.InterestedText = "4";
        september.PublishersText = "1";
        // Filling row 4 from the list copies the inmates still in the facility, one interested and
        // one baptized. Counts tuples are (month, interested, publishers, baptized). The fixed
        // clock makes row 4 current and row 5 future.
        page.FillMonthFromListCommand.Execute(page.MonthlyRows[4]);
        Assert.True(page.MonthlyRows[4].IsCurrent && page.MonthlyRows[5].IsFuture);
        Assert.Equal([(0, 4, 1, 0), (4, 1, 0, 1)], Counts(facility.Id));
        // Average of the interested counts over the two stored months: (4 + 1) / 2 = 2.5,
        // formatted with the current culture.
        Assert.Equal(2.5.ToString("0.0"), page.AverageInterested);

        // A non-number marks the row invalid; clearing both fields removes that month's stored
        // count and leaves only the filled month.
        september.InterestedText = "x";
        Assert.True(september.IsInvalid);
        september.InterestedText = "";
        september.PublishersText = "";
        Assert.Equal([(4, 1, 0, 1)], Counts(facility.Id));
    }

    [Fact]
    public void MonthTableFollowsTheActiveYearAndStoresWhatIsTypedUnderTheYearShown()
    {
        var facility = _service.AddFacility(Facility("ZK Wronki"));
        // A count stored under 2026 before the page exists; both years are created so the provider
        // can switch between them.
        _service.SetMonthlyCount(new FacilityMonthlyCount(facility.Id, 2026, 0, 4, 1, 0, null));
        new EfServiceYearService(_factory).CreateYear(2025);
        new EfServiceYearService(_factory).CreateYear(2026);
        var years = new EfActiveServiceYearProvider(_factory, new EfSettingsStore(_factory));
        years.SetActiveYear(2026);
        var page = Page(years);
        Assert.Equal("4", page.MonthlyRows[0].InterestedText);

        // Switching the active year reloads the table, which shows 2025's empty month. A value
        // typed then is stored under 2025, and 2026's count is left unchanged.
        years.SetActiveYear(2025);
        Assert.Equal("", page.MonthlyRows[0].InterestedText);
        page.MonthlyRows[0].InterestedText = "7";
        Assert.Equal([(0, 7, 0, 0)], Counts(facility.Id, 2025));
        Assert.Equal([(0, 4, 1, 0)], Counts(facility.Id));
    }

    [Fact]
    public void AssignmentsRejectDuplicatesAndKeepOneCongregationCoordinator()
    {
        var first = SeedPublisher("Nowak Jan");
        var second = SeedPublisher("Lis Ewa");
        var facility = _service.AddFacility(Facility("ZK"));
        var external = _service.AddExternalPublisher(new ExternalPublisher(0, "Mazur", "Ola", null, null, null, null));
        // The first publisher is assigned as coordinator.
        _service.Assign(new NewFacilityAssignment(facility.Id, first, null, null, true));

        // Rejected in turn: the same publisher again, an external flagged as coordinator, and an
        // assignment naming both a publisher and an external.
        Assert.Throws<PrisonMinistryException>(() => _service.Assign(new(facility.Id, first, null, null, false)));
        Assert.Throws<PrisonMinistryException>(() => _service.Assign(new(facility.Id, null, external.Id, null, true)));
        Assert.Throws<PrisonMinistryException>(() => _service.Assign(new(facility.Id, second, external.Id, null, false)));
        // Another congregation publisher made coordinator is accepted and takes the flag over, so
        // exactly one coordinator remains.
        _service.Assign(new NewFacilityAssignment(facility.Id, second, null, null, true));
        Assert.Equal([second], _service.ListAssignments(facility.Id).Where(a => a.IsCoordinator).Select(a => a.PublisherId));
    }

    [Fact]
    public void InmateNeedsANameAndAConductorOfItsOwnFacility()
    {
        var facility = _service.AddFacility(Facility("ZK"));
        var other = _service.AddFacility(Facility("AŚ"));
        var elsewhere = _service.Assign(new(other.Id, SeedPublisher("Nowak Jan"), null, null, false));

        // A blank last name is rejected, as is a study conductor whose assignment belongs to
        // another facility.
        Assert.Throws<PrisonMinistryException>(() => _service.AddInmate(Inmate(facility.Id, " ", InmateStatus.Interested, InmateState.InFacility)));
        Assert.Throws<PrisonMinistryException>(() => _service.AddInmate(
            Inmate(facility.Id, "Nowak", InmateStatus.Interested, InmateState.InFacility) with { StudyConductorAssignmentId = elsewhere.Id }));
        // For an inmate still in the facility the StateDate is dropped and reads back as null.
        var stored = _service.AddInmate(Inmate(facility.Id, "Nowak", InmateStatus.Interested, InmateState.InFacility) with { StateDate = new DateOnly(2026, 1, 1) });
        Assert.Null(stored.StateDate);
    }

    [Fact]
    public void CountsTakeOnlyInmatesStillInTheFacilityByStatus()
    {
        // Only InFacility inmates count, whatever their status, giving one interested, no
        // publishers and one baptized.
        var counts = InmateCounts.From([
            Inmate(1, "A", InmateStatus.Interested, InmateState.InFacility),
            Inmate(1, "B", InmateStatus.Baptized, InmateState.InFacility),
            Inmate(1, "C", InmateStatus.Baptized, InmateState.Released),
            Inmate(1, "D", InmateStatus.Publisher, InmateState.Transferred)]);
        Assert.Equal(new InmateCounts(1, 0, 1), counts);
    }

    [Theory]
    [InlineData(null, PermitState.None)]
    [InlineData(-1, PermitState.Expired)]
    [InlineData(0, PermitState.Expiring)]
    [InlineData(30, PermitState.Expiring)]
    [InlineData(31, PermitState.Valid)]
    public void PermitStateFollowsTheDaysLeft(int? daysLeft, PermitState expected)
    {
        var today = new DateOnly(2026, 1, 15);
        // Days left from a fixed day: null means no permit, below 0 is expired, 0 to 30 inclusive
        // is expiring and 31 or more is valid.
        Assert.Equal(expected, PermitStatus.Of(daysLeft is { } d ? today.AddDays(d) : null, today));
    }

    [Fact]
    public void FacilityFormWarnsOfANameTakenByAnotherFacility()
    {
        // The list holds other facilities' names; a typed name differing only in case and
        // diacritics still raises the warning.
        var form = new FacilityFormViewModel(null, ["Zakład Karny Łódź"], _ => { }, () => Task.CompletedTask);
        form.Name = "zaklad karny lodz";
        Assert.True(form.ShowDuplicateWarning);
        // A blank name is rejected by the service.
        Assert.Throws<PrisonMinistryException>(() => _service.AddFacility(Facility(" ")));
    }

    [Fact]
    public void SwitchingTheMinistryOnStoresItAndSeedsItsTagsOnce()
    {
        var tags = new EfTagService(_factory);
        // The facility tag already exists with its own colour before the ministry is switched on.
        tags.SetColor(tags.GetOrCreate(PrisonMinistryTags.FacilityTagName).Id, "#000000");
        var settings = new PrisonMinistrySettingsViewModel(new EfSettingsStore(_factory), tags);
        // Switching on, off and on again must not seed the tags twice.
        settings.IsEnabled = true;
        settings.IsEnabled = false;
        settings.IsEnabled = true;

        // A new view model over the same store reads the stored flag.
        Assert.True(new PrisonMinistrySettingsViewModel(new EfSettingsStore(_factory), tags).IsEnabled);
        var seeded = tags.List().Where(t => PrisonMinistryTags.Predefined.Any(p => p.Name == t.Tag.Name)).ToList();
        // Each of the five predefined tags exists once, and the tag that already existed keeps its
        // colour.
        Assert.Equal(5, seeded.Count);
        Assert.Equal("#000000", seeded.Single(t => t.Tag.Name == PrisonMinistryTags.FacilityTagName).Tag.Color);
    }

    private PrisonFacilitiesViewModel Page(IActiveServiceYearProvider? years = null)
    {
        var documents = new LinkedDocumentsViewModel(Fake<IDocumentService>(), Fake<IDocumentsNavigator>(),
            new DocumentDetailServices(null!, null!, null!, null!, null!, null!, null!, null!));
        // A fixed 2026 provider is used unless a real one is passed, and FixedTime fixes today for
        // permit and month states.
        var page = new PrisonFacilitiesViewModel(_service, Fake<IDialogService>(), years ?? new ServiceYear2026(), documents,
            Fake<IStatusReporter>(), new FixedTime());
        page.Load();
        return page;
    }

    /// <summary>
    /// Tuples are (month ordinal, interested, publishers, baptized), matching the expected values
    /// in the tests; the year defaults to 2026.
    /// </summary>
    private IEnumerable<(int, int, int, int)> Counts(int facilityId, int year = 2026) =>
        _service.ListMonthlyCounts(facilityId, year).Select(c => (c.MonthOrdinal, c.Interested, c.Publishers, c.Baptized));

    private int SeedPublisher(string name, bool withCard = false)
    {
        using var db = _factory.CreateDbContext();
        var publisher = new PublisherEntity { DisplayName = name, IdentityHash = name };
        if (withCard)
            db.ServiceYearCards.Add(new ServiceYearCardEntity { Publisher = publisher, ServiceYear = new ServiceYearEntity { Year = 2026 } });
        else
            db.Publishers.Add(publisher);
        db.SaveChanges();
        // The Id is read after SaveChanges, once the database has assigned it.
        return publisher.Id;
    }

    private static PrisonFacility Facility(string name) =>
        new(0, name, null!, null!, null!, null!, null!, FacilityContact.Empty, FacilityContact.Empty, null!);

    private static Inmate Inmate(int facilityId, string lastName, InmateStatus status, InmateState state) =>
        new(0, facilityId, lastName, "", null, "", status, state, null, null, "");

    /// <summary>
    /// DispatchProxy.Create builds a runtime implementation of interface T whose calls all go to
    /// DefaultsProxy.Invoke.
    /// </summary>
    private static T Fake<T>() where T : class => DispatchProxy.Create<T, DefaultsProxy>();

    /// <summary>Answers every call with the return type's default (a completed task for async calls).</summary>
    public class DefaultsProxy : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            // A Task gets a completed task, and a Task<T> gets FromResult of T's default, built by
            // reflection. Any other type gets its default.
            var type = method!.ReturnType;
            if (type == typeof(Task)) return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GenericTypeArguments[0])
                    .Invoke(null, [Default(type.GenericTypeArguments[0])]);
            return Default(type);
        }

        /// <summary>
        /// Value types get a zeroed instance, and reference types get null. void counts as a value
        /// type under reflection but cannot be instantiated, so it is excluded.
        /// </summary>
        private static object? Default(Type type) => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }

    private sealed class FixedTime : TimeProvider
    {
        /// <summary>
        /// Every read returns the same instant, so date-based states do not depend on when the
        /// tests run.
        /// </summary>
        public override DateTimeOffset GetUtcNow() => new(2026, 1, 15, 12, 0, 0, TimeSpan.Zero);
    }

    private sealed class ServiceYear2026 : IActiveServiceYearProvider
    {
        public int ActiveYear => 2026;
        /// <summary>
        /// The accessors drop handlers, since this year never changes.
        /// </summary>
        public event EventHandler? ActiveYearChanged { add { } remove { } }
        public void SetActiveYear(int year) { }
    }
}
