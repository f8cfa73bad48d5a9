/*
 * Checks the smaller rules the publisher jobs rest on: name validation and duplicate matching, a
 * month refused for a non-numeric value, transfer previews and the roles a transfer clears, the
 * appointment and totals helpers, hard-deleting a publisher brought back from inactive, and
 * switching the grouping while two filter bars listen on another thread. Each test gets its own
 * PublisherHost, removed by Dispose.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;
using JwPdfManagement.Documents.S21;
using Xunit;

namespace CongregationDirectoryManager.Tests.Publishers;

/// <summary>The rules the publisher jobs rest on.</summary>
public sealed class PublisherRulesTests : IDisposable
{
    private readonly PublisherHost _host = new();

    [Fact]
    public void AddRefusesAnEmptyNameAndFindsTheSamePersonAgain()
    {
        // A whitespace-only name throws some ArgumentException subtype.
        Assert.ThrowsAny<ArgumentException>(() => _host.Add("  "));
        string key = _host.Add("Jan Kowalski");

        // Lower case and a doubled space still match the stored name.
        var again = _host.Edit.AddPublisher(new AddPublisherRequest(2025, "jan  kowalski", "1980-01-01", "2000-01-01",
            Gender.Male, null, AppointmentType.None, null, false, null, null));

        Assert.Equal(AddPublisherOutcome.ExistingActive, again.Outcome);
        Assert.Equal(key, again.PublisherKey);
    }

    [Fact]
    public async Task MonthWithTextForANumberIsNotSavedAndShowsTheError()
    {
        var row = await _host.SelectAsync(_host.Add("Ewa Nowak"));
        var month = row.EditableMonths[2];

        // A word is not a number, so the month commit fails as a whole.
        month.HoursText = "dwie";
        month.BibleStudies = "3";
        await month.CommitAsync();

        Assert.Single(month.GetErrors(nameof(EditableMonthViewModel.HoursText)).Cast<string>());
        // The valid studies value entered with it was not saved either.
        Assert.True(string.IsNullOrEmpty(_host.Repository.Reload(row.Publisher.Key).Details.Months[2].BibleStudies));
    }

    [Fact]
    public void TransferPreviewNamesTheRolesItClearsAndTheTransferClearsThem()
    {
        _host.Groups.CreateGroup(2025);
        int groupId = _host.Groups.ListGroups(2025).Groups.Single().Id;
        string key = _host.Add("Marek Wolny", group: 1);
        var member = _host.Groups.ListGroups(2025).Groups.Single().Members.Single();
        // Making the member the group overseer creates a role the transfer has to clear.
        _host.Groups.SetOverseer(groupId, member.PublisherId);
        var last = new ServiceMonthPosition(2025, 5);

        // The preview runs before the transfer, while the overseer link still exists.
        var preview = _host.Transfers.Preview(key, new DateOnly(2025, 3, 1), last);
        _host.Transfers.Transfer(new TransferRequest(key, new DateOnly(2025, 3, 1), last, new TransferDetails("", "", "", null)));

        Assert.Equal(TransferLinkKind.GroupOverseer, Assert.Single(preview.LinksToClear).Kind);
        Assert.Null(_host.Groups.ListGroups(2025).Groups.Single().Overseer);
    }

    [Fact]
    public void AppointmentsSplitIntoOneOfficeAndOnePioneerChoiceAndHoursSumOnlyWhatWasEntered()
    {
        // Both offices and both pioneer kinds set at once.
        var both = AppointmentType.Elder | AppointmentType.MinisterialServant | AppointmentType.RegularPioneer | AppointmentType.SpecialPioneer;

        // Splitting and recombining keeps one of each: Elder over MinisterialServant,
        // SpecialPioneer over RegularPioneer.
        Assert.Equal(AppointmentType.Elder | AppointmentType.SpecialPioneer,
            AppointmentSelection.Combine(AppointmentSelection.OfficeOf(both), AppointmentSelection.PioneerOf(both)));
        // No entries at all gives null; an entered 0 counts, so [0, null] gives 0.
        Assert.Null(AnnualHoursTotal.Of([null, null]));
        Assert.Equal(0, AnnualHoursTotal.Of([0, null]));
        // 10.03.2020 to 10.09.2024 is 4 years 6 months, 4.5; the dotted day.month.year form is
        // read, and a date after the reference gives null.
        Assert.Equal(4.5m, ElapsedYears.Since("10.03.2020", new DateOnly(2024, 9, 10)));
        Assert.Null(ElapsedYears.Since("2030-01-01", new DateOnly(2024, 9, 10)));
    }

    [Fact]
    public async Task APublisherBackFromTheInactiveIsDeletedAsAnActiveOneAndLeavesNoRecord()
    {
        _host.Groups.CreateGroup(2025);
        string key = _host.Add("Adam Lis");
        await _host.SelectAsync(key);
        _host.Answer("ShowConfirmAsync", true);
        await _host.List.MoveSelectedToInactiveCommand.ExecuteAsync(null);
        _host.Answer<string?>("ShowGroupPickerAsync", "Grupa 1");
        await _host.List.AddSelectedToGroupCommand.ExecuteAsync(null);

        var data = _host.PersonalData();
        _host.Answer<RemovalDialogResult?>("ShowRemovalDialogAsync", new RemovalDialogResult(3, null));
        await data.SoftDeleteCommand.ExecuteAsync(null);
        _host.List.SetShowDeletedSilently(true);
        // The return from inactive holds, so the deleted publisher is not inactive.
        Assert.False((await _host.SelectAsync(key)).Publisher.IsInactive);
        _host.Answer("ShowTypeToConfirmDeleteAsync", true);
        await data.HardDeleteCommand.ExecuteAsync(null);
        Assert.Empty(_host.Repository.LoadAll(includeDeleted: true).Publishers);
    }

    [Fact]
    public void SwitchingTheGroupingEndsWhileBothPagesFilterBarsAreOffScreen()
    {
        // Kartoteka and the service reports each hold a filter bar over the one list; off screen, both answer IsGrouped.
        var switched = new Thread(() =>
        {
            // Two filter bars bound to the one list, as both pages hold them.
            var bars = new[] { new PublisherListFilterBar { DataContext = _host.List }, new PublisherListFilterBar { DataContext = _host.List } };
            // Runs on a background thread; the timed Join below fails the test if this never ends.
            _host.List.IsGrouped = false;
            // Keeps both bars alive until after the switch, so their bindings are still attached
            // while it runs.
            GC.KeepAlive(bars);
        }) { IsBackground = true };
        switched.Start();

        Assert.True(switched.Join(10_000));
        Assert.False(_host.List.IsGrouped);
    }

    public void Dispose() => _host.Dispose();
}
