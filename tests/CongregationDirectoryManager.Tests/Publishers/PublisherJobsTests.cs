/*
 * Drives whole publisher scenarios against a PublisherHost made per test instance, which xUnit
 * builds once for each test, so every test has its own database that Dispose removes. Each test
 * sets dialog answers on the host before running a command, then checks the result both through
 * the view models and by reading back from the repository or stores. One test builds the desktop
 * DI container with AddCdmDesktopServices and overrides parts of it with the host's objects; two
 * create Avalonia controls to exercise a binding converter and a button's command.
 */
using Avalonia.Controls;
using Avalonia.LogicalTree;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Data;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupList;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;
using CongregationDirectoryManager.Desktop.Converters;
using JwPdfManagement.Documents.S21;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using CongregationDirectoryManager.Desktop.Composition;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace CongregationDirectoryManager.Tests.Publishers;

/// <summary>The publisher-record jobs, each through the program's own view models and services.</summary>
public sealed class PublisherJobsTests : IDisposable
{
    /// <summary>
    /// A new host for each test instance, so tests do not see each other's publishers.
    /// </summary>
    private readonly PublisherHost _host = new();

    [Fact]
    public async Task KartotekaFiltersSortsAndSavesPersonalDataAndShowsLinkedDocuments()
    {
        _host.Add("Anna Zielińska");
        string key = _host.Add("Jan Kowalski");
        _host.Add("Piotr Adamski");
        var list = _host.List;
        // With grouping off, Items holds only publisher rows, so it compares directly against the
        // three names.
        list.IsGrouped = false;
        await list.LoadCommand.ExecuteAsync(null);
        Assert.Equal(["Anna Zielińska", "Jan Kowalski", "Piotr Adamski"], list.Items.Select(i => i.Display));
        // The search ignores case and diacritics: "zielinska" finds "Zielińska".
        list.SearchText = "zielinska";
        Assert.Equal("Anna Zielińska", Assert.Single(list.Items).Display);
        // Jan is filtered out while the search stands, so it is cleared before he is selected.
        list.SearchText = "";

        var data = _host.PersonalData();
        Assert.True(list.TrySelectByKey(key));
        // Each section (contact, emergency, S21) is opened with its Begin command before its
        // drafts are edited and saved.
        data.BeginContactEditCommand.Execute(null);
        data.AddressDraft = "ul. Długa 1";
        data.AddPhoneCommand.Execute(null);
        // AddPhone appends an empty draft, which sits at index 0 here and is then filled.
        data.PhoneDrafts[0].Value = "600 100 200";
        data.SaveContactCommand.Execute(null);
        data.BeginSosEditCommand.Execute(null);
        data.AddEmergencyCommand.Execute(null);
        data.EmergencyDrafts[0].Name = "Ewa";
        data.SaveSosCommand.Execute(null);
        data.BeginS21EditCommand.Execute(null);
        data.HopeDraft = HopeDesignation.Anointed;
        // The pioneer choice is saved as the RegularPioneer flag in the publisher's Appointments,
        // checked below.
        data.PioneerDraft = PioneerAppointment.RegularPioneer;
        await data.SaveS21Command.ExecuteAsync(null);

        // Read back from the contact store rather than the view model, to show the data was
        // persisted.
        var contact = _host.Contacts.Get(list.SelectedRow!.Publisher);
        Assert.Equal("ul. Długa 1", contact.Address);
        Assert.Single(contact.Phones);
        Assert.Equal("Ewa", Assert.Single(contact.EmergencyContacts).Name);
        Assert.Equal(HopeDesignation.Anointed, data.Hope);
        Assert.Equal(AppointmentType.RegularPioneer, list.SelectedRow.Publisher.Details.Appointments);

        string file = Path.Combine(_host.Directory, "list.txt");
        File.WriteAllText(file, "list");
        // The document is linked to the publisher's target found by key; the null-forgiving
        // operator assumes the key resolves.
        await _host.Documents.AddAsync(new NewDocument(file, "List", false, false, [],
            [_host.Documents.FindPublisherTarget(key)!], null, null), default);
        // The document was added straight through the service, so the count is re-read before the
        // check.
        data.RefreshDocumentCount();
        Assert.Equal(1, data.DocumentCount);
    }

    [Fact]
    public async Task ServiceYearIsCreatedAndSavedMonthsMakeTheYearlyTotal()
    {
        // The type argument must match the dialog's Task<int?> result.
        _host.Answer<int?>("ShowNewServiceYearAsync", 2026);
        var selector = new YearSelectorViewModel(_host.ServiceYears, _host.Years, _host.Dialogs, _host.Reporter,
            _host.Fake<IGroupManagementNavigator>());
        await selector.CreateYearCommand.ExecuteAsync(null);
        // 2025 comes from the host's constructor, 2026 from the dialog answer.
        Assert.Equal([2025, 2026], selector.Years.Order());
        Assert.Equal(2026, _host.Years.ActiveYear);

        // SelectAsync first waits for the load the year change started.
        var row = await _host.SelectAsync(_host.Add("Ewa Nowak"));
        var september = row.EditableMonths[0];
        september.HoursText = "12";
        september.BibleStudies = "2";
        // Each month is committed on its own.
        await september.CommitAsync();
        var october = row.EditableMonths[1];
        october.HoursText = "8";
        october.SetParticipationCommand.Execute(ServiceParticipation.NotSubmitted);
        await october.CommitAsync();

        var saved = _host.Repository.Reload(row.Publisher.Key).Details;
        // Entering hours marks September as participated without setting it explicitly.
        Assert.Equal(ServiceParticipation.Participated, saved.Months[0].Participation);
        Assert.Equal("2", saved.Months[0].BibleStudies);
        Assert.Equal(ServiceParticipation.NotSubmitted, saved.Months[1].Participation);
        // 12 + 8 = 20: October's hours count in the total even though it is marked NotSubmitted.
        Assert.Equal(20, row.Publisher.Details.TotalHours);
    }

    [Fact]
    public async Task TheSavedServiceStartLocksAndUnlocksTheMonthGridAtOnce()
    {
        var row = await _host.SelectAsync(_host.Add("Ewa Nowak"));
        var september = row.EditableMonths[0];
        var raised = new List<string?>();
        // Records every property-change name, so each loop pass can check that IsEditable was
        // raised.
        september.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
        // Option 4 moves the service start past September and locks it; option 0 unlocks it again.
        foreach (var (option, locked) in new[] { (4, true), (0, false) })
        {
            _host.List.BeginRemarksEditCommand.Execute(null);
            _host.List.ServiceStartDraft = _host.List.PeriodStartOptions[option];
            await _host.List.SaveRemarksCommand.ExecuteAsync(null);
            // Remove returns true only if an IsEditable notification was recorded and consumes it,
            // so the second pass needs a fresh one.
            Assert.Equal((locked, true), (september.IsOutsideService, raised.Remove(nameof(september.IsEditable))));
        }
    }

    [Fact]
    public async Task PublisherIsAddedSoftDeletedRestoredAndDeletedPermanently()
    {
        // The submitted form adds the publisher, and the command selects the new row.
        _host.Answer<AddPublisherDialogResult?>("ShowAddPublisherAsync", new AddPublisherDialogResult.Submitted(
            new AddPublisherFormData("Jan Kowalski", "1980-01-01", "", Gender.Male, HopeDesignation.OtherSheep,
                AppointmentType.None, "", "", "")));
        await _host.List.AddPublisherCommand.ExecuteAsync(null);
        var publisher = _host.List.SelectedRow!.Publisher;
        Assert.Equal("Jan Kowalski", publisher.DisplayName);

        var data = _host.PersonalData();
        // The removal dialog picks month 3, which is stored as RemovalMonth.
        _host.Answer<RemovalDialogResult?>("ShowRemovalDialogAsync", new RemovalDialogResult(3, null));
        await data.SoftDeleteCommand.ExecuteAsync(null);
        Assert.Equal(3, _host.Repository.Reload(publisher.Key).Details.RemovalMonth);
        // Deleted publishers are hidden by default, so they are shown to make the deleted one
        // selectable.
        _host.List.SetShowDeletedSilently(true);
        Assert.True((await _host.SelectAsync(publisher.Key)).Publisher.IsDeleted);

        await data.RestoreCommand.ExecuteAsync(null);
        Assert.False(_host.Repository.Reload(publisher.Key).IsDeleted);

        // The restored publisher is soft-deleted again and then selected with deleted ones shown,
        // so the hard delete runs on a soft-deleted record.
        _host.List.SetShowDeletedSilently(false);
        await _host.SelectAsync(publisher.Key);
        await data.SoftDeleteCommand.ExecuteAsync(null);
        _host.List.SetShowDeletedSilently(true);
        await _host.SelectAsync(publisher.Key);
        // Answer infers bool from the literal, matching a Task<bool> dialog.
        _host.Answer("ShowTypeToConfirmDeleteAsync", true);
        await data.HardDeleteCommand.ExecuteAsync(null);
        // Empty even with deleted ones included: the record is gone from the database.
        Assert.Empty(_host.Repository.LoadAll(includeDeleted: true).Publishers);
    }

    [Fact]
    public async Task AnEditedPublisherKeepsTheAddDialogsDateFormAndIsStillFoundWhenAddedAgain()
    {
        await _host.SelectAsync(_host.Add("Jan Nowak"));
        var data = _host.PersonalData();
        data.BeginS21EditCommand.Execute(null);
        // The date picker as PersonalDataPanel binds it.
        var picker = new CalendarDatePicker { DataContext = data };
        // The same converter the panel uses turns the picker's DateTime into the draft's string.
        picker.Bind(CalendarDatePicker.SelectedDateProperty,
            new Binding(nameof(data.DateOfBirthDraft), BindingMode.TwoWay) { Converter = DateOfBirthStringConverter.Instance });
        // Setting the control's date pushes it through the two-way binding into DateOfBirthDraft.
        picker.SelectedDate = new DateTime(1980, 1, 2);
        await data.SaveS21Command.ExecuteAsync(null);

        // Saved as "1980-01-02", the same yyyy-MM-dd form that Add uses.
        Assert.Equal("1980-01-02", _host.List.SelectedRow!.Publisher.Details.DateOfBirth);
        // Adding the same name with the edited date finds the existing active record, so the match
        // works on the form just saved.
        Assert.Equal(AddPublisherOutcome.ExistingActive, _host.Edit.AddPublisher(new AddPublisherRequest(_host.Years.ActiveYear,
            "Jan Nowak", "1980-01-02", "2000-01-01", Gender.Male, null, AppointmentType.None, null, false, null, null)).Outcome);
    }

    [Fact]
    public async Task PublisherMovesToInactiveAndBackIntoAGroup()
    {
        // The first group created is number 1, named "Grupa 1" as the picker answer below gives.
        _host.Groups.CreateGroup(2025);
        await _host.SelectAsync(_host.Add("Adam Lis"));
        _host.Answer("ShowConfirmAsync", true);
        // The confirmation is answered true, so the move goes ahead.
        await _host.List.MoveSelectedToInactiveCommand.ExecuteAsync(null);
        Assert.True(_host.List.IsSelectedInactive);

        _host.Answer<string?>("ShowGroupPickerAsync", "Grupa 1");
        // Adding an inactive publisher to a group makes them active again.
        await _host.List.AddSelectedToGroupCommand.ExecuteAsync(null);
        Assert.False(_host.List.IsSelectedInactive);
        Assert.Equal(1, _host.List.SelectedRow!.Publisher.ActiveGroupNumber);
    }

    [Fact]
    public async Task PublisherIsTransferredAndReturns()
    {
        _host.Groups.CreateGroup(2025);
        string key = _host.Add("Marek Wolny", group: 1);
        await _host.SelectAsync(key);
        // Last month of service before the transfer; the return below starts at last.Next.
        var last = new ServiceMonthPosition(2025, 5);
        TransferDialogContext? asked = null;
        // Stores the context passed to the dialog so the test can inspect it, and answers with a
        // transfer on 10 March 2025.
        _host.Answers["ShowTransferDialogAsync"] = a => Task.FromResult<TransferDialogResult?>((asked = (TransferDialogContext)a[0]!) is null ? null
            : new TransferDialogResult(new DateOnly(2025, 3, 10), last, new TransferDetails("Zbór Wschód", "", "", null)));
        await _host.PersonalData().TransferCommand.ExecuteAsync(null);
        Assert.Null(asked!.Initial); // a new transfer: the dialog lets the date and the month be chosen
        // A transferred publisher leaves the main list.
        Assert.DoesNotContain(_host.List.Items, i => i.Display == "Marek Wolny");

        var transferred = new TransferredPublishersViewModel(_host.Transfers, _host.List, _host.Contacts,
            new Core.Features.PublisherRecords.Infrastructure.KartotekaExportService(_host.Factory), _host.Groups,
            _host.Dialogs, _host.Reporter, new LinkedDocumentsViewModel(_host.Documents, _host.Fake<IDocumentsNavigator>(),
                new DocumentDetailServices(_host.Documents, _host.Fake<ITagService>(), _host.Fake<IDocumentIndexer>(),
                    _host.Fake<IDocumentPageRenderer>(), _host.Fake<Core.Features.Documents.Infrastructure.Storage.IDocumentFileStore>(),
                    _host.Dialogs, _host.Reporter, _host.Settings)));
        // Reload reads the transferred publishers from the transfer service.
        transferred.Reload();
        // The subtitle joins the target congregation and the transfer date in dd.MM.yyyy form.
        Assert.Equal("Zbór Wschód · 10.03.2025", Assert.Single(transferred.Rows).Subtitle);

        // The return starts the month after the last one served and puts the publisher into group
        // 1.
        _host.Answer<TransferReturnDialogResult?>("ShowTransferReturnDialogAsync",
            new TransferReturnDialogResult(new DateOnly(2025, 6, 1), last.Next, false, 1));
        await transferred.ReturnCommand.ExecuteAsync(null);
        Assert.True(transferred.IsEmpty);
        Assert.Contains(_host.List.Items, i => i.Display == "Marek Wolny");
    }

    [Fact]
    public async Task KartotekaListShowsTheGroupsSetInGroupManagement()
    {
        _host.Groups.CreateGroup(2025);
        string key = _host.Add("Ola Bąk");
        // Joined as App.BuildContainerAndShell joins them.
        var services = new ServiceCollection().AddCdmDesktopServices(_host.Directory);
        // These registrations come after AddCdmDesktopServices, so the container resolves the
        // host's fakes and stores instead of its own.
        services.AddSingleton(_host.Dialogs);
        services.AddSingleton<ISettingsStore>(_host.Settings);
        services.AddSingleton<IDbContextFactory<CdmDbContext>>(_host.Factory);
        using var container = services.BuildServiceProvider();
        container.GetRequiredService<ShellViewModel>();
        var list = container.GetRequiredService<PublisherListViewModel>();
        await list.LoadCommand.ExecuteAsync(null);
        // No publisher is in a group yet, so grouping is unavailable.
        Assert.False(list.CanGroup);

        // The move goes through group management; the list reloads on its own, and the loop waits
        // for that load to end.
        container.GetRequiredService<GroupManagementViewModel>().MoveMember(key, 1);
        while (list.LoadCommand.IsRunning) await Task.Delay(10);
        Assert.True(list.CanGroup);
        // Items can hold entries other than publisher rows, hence OfType.
        Assert.Equal(1, Assert.Single(list.Items.OfType<PublisherListRow>()).Publisher.ActiveGroupNumber);
    }

    [Fact]
    public async Task GroupsAreAddedFilledAndImportedFromThePreviousYear()
    {
        string member = _host.Add("Ola Bąk");
        _host.Add("Olaf Cis");
        var groups = Groups();
        // Two groups are added; Groups[0] is group number 1.
        groups.AddGroupCommand.Execute(null);
        groups.AddGroupCommand.Execute(null);
        groups.AddToSelectedGroup(member);
        Assert.Equal(["Ola Bąk"], groups.SelectedGroup!.Members.Select(m => m.DisplayName));
        // Moving to group number 1 places her in Groups[0]; the other publisher stays ungrouped.
        groups.MoveMember(member, 1);
        Assert.Equal(["Ola Bąk"], groups.Groups[0].Members.Select(m => m.DisplayName));
        Assert.Equal(["Olaf Cis"], groups.Ungrouped.Select(m => m.DisplayName));

        await _host.SelectAsync(_host.Add("Iza Dąb"));
        _host.Answer("ShowConfirmAsync", true);
        await _host.List.MoveSelectedToInactiveCommand.ExecuteAsync(null);
        // The inactive move was made through the list, so the groups view model is reloaded to see
        // it.
        groups.Reload();
        groups.SelectInactiveTabCommand.Execute(null);
        // The first unassigned inactive publisher is put in the first group's care.
        groups.AssignInactive(groups.UnassignedInactive[0].PublisherId, groups.Groups[0].GroupId);
        Assert.Equal(["Iza Dąb"], groups.Groups[0].InactiveMembers.Select(m => m.DisplayName));

        _host.ServiceYears.CreateYear(2026);
        _host.Years.SetActiveYear(2026);
        // With 2026 active, the import source is the year before it.
        Assert.Equal(2025, groups.ImportSourceYear);
        await groups.ImportGroupsFromPreviousYearCommand.ExecuteAsync(null);
        // Both groups are carried over, and the first keeps its member.
        Assert.Equal(2, groups.Groups.Count);
        Assert.Equal(["Ola Bąk"], groups.Groups[0].Members.Select(m => m.DisplayName));
    }

    [Fact]
    public async Task TheSelectedGroupsDeleteButtonRemovesItAfterTheConfirmation()
    {
        var groups = Groups();
        groups.AddGroupCommand.Execute(null);
        Avalonia.Skia.SkiaPlatform.Initialize(); // the icons' geometry
        var view = new GroupManagementView { DataContext = groups };
        // Finds the button in the view's logical tree whose command is the selected group's delete
        // command.
        var delete = view.GetLogicalDescendants().OfType<Button>().Single(b => b.Command == groups.SelectedGroup!.DeleteCommand);
        _host.Answer("ShowConfirmAsync", true);
        // Cast to IAsyncRelayCommand so the test can await the whole delete, confirmation
        // included.
        await ((IAsyncRelayCommand)delete.Command!).ExecuteAsync(null);
        Assert.Empty(groups.Groups);
    }

    /// <summary>
    /// A groups view model on the host's services; navigation, the visit export and the group-list
    /// export service are fakes.
    /// </summary>
    private GroupManagementViewModel Groups() =>
        new(_host.Groups, _host.Years, _host.Reporter, _host.Dialogs, _host.Settings,
            _host.Fake<IKartotekaNavigator>(), _host.Fake<Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit.ICircuitOverseerVisitExportService>(),
            new GroupListExportFlow(_host.Dialogs, _host.Settings, _host.Reporter, _host.Fake<IGroupListExportService>()));

    /// <summary>
    /// Removes this test's directory and database.
    /// </summary>
    public void Dispose() => _host.Dispose();
}
