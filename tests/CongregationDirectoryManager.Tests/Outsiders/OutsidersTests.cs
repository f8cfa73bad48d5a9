/*
 * Tests the outsiders feature. Each test uses a database in its own temp folder, and the service
 * year is fixed at 2025. Covered: the screen's add, edit, contact and filter flow; a PDF round
 * trip of export, fill-in and import; key matching when a sheet is scanned; contact-window periods
 * and deadlines; status rules; and duplicate-name detection. Dialogs and document navigation go
 * through the Fake proxy, whose queued answers replace user input and whose call log shows what
 * the view models asked for.
 */
using System.Reflection;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using JwPdfManagement.Documents.S21;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;

namespace CongregationDirectoryManager.Tests.Outsiders;

public sealed class OutsidersTests : IDisposable
{
    private const int Year = 2025;
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets a fresh folder and database;
    /// Dispose deletes the folder.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("cdm-outsiders-").FullName;
    private readonly CdmDbContextFactory _factory;
    private readonly EfOutsiderService _service;
    private readonly EfActiveServiceYearProvider _activeYear;
    private readonly IDialogService _dialogs = DispatchProxy.Create<IDialogService, Fake>();

    public OutsidersTests()
    {
        _factory = new CdmDbContextFactory($"Data Source={Path.Combine(_dir, "cdm.db")};Pooling=False");
        _factory.EnsureMigrated();
        _service = new EfOutsiderService(_factory);
        _activeYear = new EfActiveServiceYearProvider(_factory, new EfSettingsStore(_factory));
    }

    /// <summary>
    /// The proxy instance derives from Fake, so this cast reaches its answer queues and call log.
    /// </summary>
    private Fake Dialogs => (Fake)(object)_dialogs;

    [Fact]
    public async Task PersonIsAddedEditedContactedAndFilteredOnTheScreen()
    {
        // An elder is seeded so that the first dialog answer can name them as the responsible
        // person.
        var elderId = SeedElder("Adam Nowak");
        var navigator = DispatchProxy.Create<IDocumentsNavigator, Fake>();
        var vm = new OutsidersViewModel(_service, _dialogs, _activeYear, navigator, new EfSettingsStore(_factory));
        // The answers are used in order: the two adds take the first two, and the edit takes the
        // third.
        Dialogs.Answer(nameof(IDialogService.ShowOutsiderDialogAsync),
            new OutsiderDialogResult("Jan Kowalski", new DateOnly(2024, 5, 1), null, "tel. 123", elderId),
            new OutsiderDialogResult("Ewa Łuczak", null, null, null, null),
            new OutsiderDialogResult("Jan Kowalski", null, "przeprowadzka", "tel. 123", null));

        await vm.AddPersonCommand.ExecuteAsync(null);
        await vm.AddPersonCommand.ExecuteAsync(null);
        // Rows are sorted by name, so Ewa comes before Jan.
        Assert.Equal(["Ewa Łuczak", "Jan Kowalski"], vm.Rows.Select(r => r.FullName));
        vm.SelectedRow = vm.Rows[1];
        await vm.EditPersonCommand.ExecuteAsync(null);

        var current = ContactWindow.Current(DateOnly.FromDateTime(DateTime.Today)).Period;
        var period = vm.SelectedRow!.PeriodOf(current);
        // The period still names the elder chosen when Jan was added, although the edit's answer
        // passes null as its last value.
        Assert.Equal(elderId, period.Responsible!.PublisherId);
        // Each property change is saved through the service; the deadline is edited between the
        // Begin and End commands, and the stored rows are then read back.
        period.ResultIsSucceeded = true;
        period.ContactDate = DateTime.Today;
        period.BeginEditDeadlineCommand.Execute(null);
        period.Deadline = new DateTime(Year, 3, 1);
        period.EndEditDeadlineCommand.Execute(null);

        var stored = _service.List(Year).Single(r => r.Person.FullName == "Jan Kowalski");
        Assert.Equal(("przeprowadzka", (DateOnly?)null), (stored.Person.Notes, stored.Person.RemovalDate));
        Assert.Equal((true, new DateOnly(Year, 3, 1), true),
            (stored.PeriodOf(current).ContactSucceeded, stored.PeriodOf(current).Deadline, stored.PeriodOf(current).DeadlineIsManual));

        // Reset replaces the manual deadline with the default for this year and period, and clears
        // the manual flag.
        period.ResetDeadlineCommand.Execute(null);
        stored = _service.List(Year).Single(r => r.Person.FullName == "Jan Kowalski");
        Assert.Equal((ContactWindow.DefaultDeadline(Year, current), false),
            (stored.PeriodOf(current).Deadline!.Value, stored.PeriodOf(current).DeadlineIsManual));

        vm.FilterSucceeded = true;
        Assert.Equal("Jan Kowalski", Assert.Single(vm.Rows).FullName);
        vm.ClearFiltersCommand.Execute(null);
        // The search matches regardless of case and finds "Łuczak" when "Luczak" is typed.
        vm.SearchText = "LUCZAK";
        vm.SelectedRow = Assert.Single(vm.Rows);
        vm.OpenDocumentsCommand.Execute(null);
        // The navigator receives the selected person's id and full name.
        Assert.Equal(new object[] { vm.SelectedRow.PersonId, "Ewa Łuczak" }, ((Fake)(object)navigator).Calls.Single().Args);
    }

    [Fact]
    public async Task ExportedSheetFilledInByTheElderImportsBackAfterItsPassword()
    {
        SeedElder("Adam Nowak");
        _service.AddPerson(Year, new NewOutsider("Jan Kowalski", null, null, null, null, new(Year, 4, 30), new(Year, 8, 31)));
        _service.AddPerson(Year, new NewOutsider("Ewa Łuczak", null, null, "ul. Polna 1", null, new(Year, 4, 30), new(Year, 8, 31)));
        var path = Path.Combine(_dir, "osoby.pdf");
        var export = new OutsidersExportWizardViewModel(new OutsiderExportService(_service), _dialogs, _activeYear);
        export.Reset();
        (export.Period, export.Protect, export.Password, export.Destination) = (1, true, "tajne", path);
        await export.NextCommand.ExecuteAsync(null);
        // Step 3 is the result step: two people were written into one file.
        Assert.Equal((3, 2, 1), (export.Step, export.Result!.WrittenCount, export.Result.FileCount));

        // Row 2 is Jan Kowalski, as the import checks below show. The checkbox is set by its /Yes
        // name, and the date is in dd.MM.yyyy form.
        Fill(path, "tajne", new()
        {
            [OutsiderPdfColumns.RowField(2, "kontakt")] = new PdfString("tel. 600 100 200"),
            [OutsiderPdfColumns.RowField(2, "skon")] = new PdfName("/Yes"),
            [OutsiderPdfColumns.RowField(2, "datakont")] = new PdfString("12.03.2025"),
        });
        var imported = false;
        var import = new OutsidersImportWizardViewModel(
            new OutsiderImportService(new OutsiderPdfReader(), _service), _dialogs, () => imported = true);
        // The file picker returns the filled sheet, and the password prompt returns the export
        // password.
        Dialogs.Answer(nameof(IDialogService.OpenS21PdfFilesAsync), (IReadOnlyList<string>)[path]);
        Dialogs.Answer(nameof(IDialogService.ShowPasswordPromptAsync), "tajne");
        await import.PickFilesCommand.ExecuteAsync(null);
        await import.NextCommand.ExecuteAsync(null);

        // The sheet is encrypted, so the import had to ask for the password.
        Assert.Contains(Dialogs.Calls, c => c.Name == nameof(IDialogService.ShowPasswordPromptAsync));
        // Ewa's row is unchanged; Jan's row changes three fields: contact, result and date.
        Assert.Equal([0, 3], import.PreviewRows.Select(r => r.FieldsChanged));
        import.ImportCommand.Execute(null);
        var jan = _service.List(Year).Single(r => r.Person.FullName == "Jan Kowalski");
        // The values go to Period1 because the sheet was exported for period 1; the callback
        // confirms the import completed.
        Assert.Equal((true, "tel. 600 100 200", true, new DateOnly(2025, 3, 12)),
            (imported, jan.Person.ContactInfo, jan.Period1.ContactSucceeded, jan.Period1.ContactDate));
    }

    [Fact]
    public async Task ScanMatchesOnlyAKeyThatIsAListedPersonsId()
    {
        var jan = _service.AddPerson(Year, new NewOutsider("Jan Kowalski", null, null, null, null, new(Year, 4, 30), new(Year, 8, 31)));
        var path = Path.Combine(_dir, "arkusz.pdf");
        OutsiderPdfRow Row(string key) => new(key, "Jan Kowalski", "", "", "", "", "", "", false, "");
        // The sheet is written for service year 2025, period 2.
        OutsiderPdfWriter.Write(path, new("T", "", [Row(jan.Id.ToString()), Row("x"), Row("999")], Year, 2));

        var scan = await new OutsiderImportService(new OutsiderPdfReader(), _service).ScanAsync([path]);

        // All three rows carry the same name, but only the row whose key is an existing person's
        // id matches; a non-numeric key and an unknown id stay unmatched.
        Assert.Equal([OutsiderMatchStatus.Matched, OutsiderMatchStatus.Unmatched, OutsiderMatchStatus.Unmatched],
            scan.Session.Rows.Select(r => r.Status));
        // The service year and period come from the sheet, not from the person.
        Assert.Equal((Year, 2), (scan.Session.Rows[0].ServiceYear, scan.Session.Rows[0].Period));
    }

    [Theory]
    [InlineData(2025, 6, 2025, 2)]
    [InlineData(2025, 8, 2025, 2)]
    [InlineData(2025, 9, 2026, 1)]
    [InlineData(2026, 4, 2026, 1)]
    public void TodayFallsInTheContactPeriodOfItsMonth(int year, int month, int serviceYear, int period) =>
        Assert.Equal((serviceYear, period), ContactWindow.Current(new DateOnly(year, month, 15)));

    [Fact]
    public void PeriodsShareADeadlineOnlyWhenEveryGivenOneAgrees()
    {
        // Builds a row with the given period-1 deadline and no period-2 deadline.
        OutsiderRow Row(DateOnly? deadline) => new(new(1, "A", null, null, null),
            new(1, Year, 1, null, null, null, null, null, deadline, false), new(1, Year, 2, null, null, null, null, null, null, false));
        var march = new DateOnly(Year, 3, 1);

        // Null deadlines are ignored, and the rest all equal March 1st, so that date is shared.
        Assert.Equal(march, ContactWindow.SharedDeadline([Row(march), Row(null), Row(march)], Year, 1));
        // The deadlines disagree, so the result falls back to period 1's default, April 30th.
        Assert.Equal(new DateOnly(Year, 4, 30), ContactWindow.SharedDeadline([Row(march), Row(march.AddDays(1))], Year, 1));
        // Period 2 has no deadlines, so its default, August 31st, is returned.
        Assert.Equal(new DateOnly(Year, 8, 31), ContactWindow.SharedDeadline([Row(march)], Year, 2));
    }

    [Fact]
    public void ResultDecidesTheStatusBeforeTheDeadlineAndClearingItDropsTheDate()
    {
        // Period 1's deadline is already past and period 2's lies far in the future.
        _service.AddPerson(Year, new NewOutsider("Jan Kowalski", null, null, null, null, new(2000, 1, 1), new(2999, 1, 1)));
        SeedElder("Adam Nowak");
        var row = new OutsidersViewModel(_service, _dialogs, _activeYear, DispatchProxy.Create<IDocumentsNavigator, Fake>(),
            new EfSettingsStore(_factory)).Rows.Single();

        // With no result entered, the past deadline gives Overdue and the future one gives
        // Pending.
        Assert.Equal((OutsiderPeriodStatus.Overdue, OutsiderPeriodStatus.Pending), (row.Period1.Status, row.Period2.Status));
        row.Period1.ResultIsFailed = true;
        row.Period1.ContactDate = new DateTime(2000, 2, 1);
        // An entered result decides the status even though the deadline has passed.
        Assert.Equal(OutsiderPeriodStatus.Failed, row.Period1.Status);
        // Choosing "not attempted" clears both the stored result and the stored contact date.
        row.Period1.ResultIsNotAttempted = true;
        var stored = _service.List(Year).Single().Period1;
        Assert.Equal((null, null), (stored.ContactSucceeded, stored.ContactDate));
    }

    [Theory]
    [InlineData("ewa  ŁUCZAK ", "Ewa Łuczak")]
    [InlineData("Ewa Luczak", "Ewa Łuczak")]
    [InlineData("Ewa Łuczakowa", null)]
    [InlineData("  ", null)]
    public void DuplicateNameIsFoundRegardlessOfCaseAccentsAndSpaces(string typed, string? expected) =>
        Assert.Equal(expected, OutsiderNameMatcher.FindDuplicate(typed, ["Jan Kowalski", "Ewa Łuczak", " "]));

    /// <summary>
    /// Creates a new publisher, with a card for a newly added 2025 service year and an Elder
    /// appointment, and returns the Id set by SaveChanges.
    /// </summary>
    private int SeedElder(string name)
    {
        using var db = _factory.CreateDbContext();
        var elder = new PublisherEntity { DisplayName = name };
        elder.Cards.Add(new ServiceYearCardEntity { ServiceYear = new ServiceYearEntity { Year = Year }, Appointments = AppointmentType.Elder });
        db.Publishers.Add(elder);
        db.SaveChanges();
        return elder.Id;
    }

    /// <summary>What an elder does in a PDF viewer: fills the form fields and saves.</summary>
    private static void Fill(string path, string password, Dictionary<string, PdfItem> values)
    {
        // The file is opened in Modify mode with the export password.
        using (var doc = PdfReader.Open(path, password, PdfDocumentOpenMode.Modify))
        {
            foreach (var page in doc.Pages)
            foreach (var item in page.Elements.GetArray("/Annots")!.Elements)
            {
                var widget = (PdfDictionary)((PdfReference)item).Value;
                if (values.TryGetValue(widget.Elements.GetString("/T"), out var value)) widget.Elements["/V"] = value;
            }
            // Both passwords are set again so the saved file stays encrypted with the same
            // password, which is why the import has to prompt for it.
            doc.SecuritySettings.UserPassword = doc.SecuritySettings.OwnerPassword = password;
            doc.Save(path);
        }
    }

    public void Dispose() => Directory.Delete(_dir, recursive: true);

    /// <summary>Records the calls of an interface and answers them from queues, default values otherwise.</summary>
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// One queue per method name; calling Answer again replaces that method's queue.
        /// </summary>
        private readonly Dictionary<string, Queue<object?>> _answers = new();

        public List<(string Name, object?[] Args)> Calls { get; } = [];

        public void Answer(string method, params object?[] answers) =>
            _answers[method] = new Queue<object?>(answers);

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            // Every call is logged before it is answered, including calls that have no queued
            // answer.
            Calls.Add((method!.Name, args ?? []));
            // The next queued answer is taken while the queue has items; once it is empty or
            // missing, the answer is null.
            var answer = _answers.GetValueOrDefault(method.Name) is { Count: > 0 } queue ? queue.Dequeue() : null;
            if (method.ReturnType == typeof(void)) return null;
            if (method.ReturnType == typeof(Task)) return Task.CompletedTask;
            // Any other return type is treated as Task<T>, and T is taken from it.
            var type = method.ReturnType.GetGenericArguments()[0];
            // A missing answer becomes the default for T: for example false for bool, an empty
            // array for IReadOnlyList<string>, and null for any other reference type.
            answer ??= type.IsValueType ? Activator.CreateInstance(type) : type == typeof(IReadOnlyList<string>) ? Array.Empty<string>() : null;
            // Task.FromResult is closed over T through reflection, so the proxy returns a
            // completed Task<T>.
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type).Invoke(null, [answer]);
        }
    }
}
