/*
 * Builds one fixed data set in the constructor: two groups, four publishers and a whole service
 * year of monthly reports saved through the repository, then checks each report view model against
 * it. Anna reports every month with one study except a NotSubmitted February; Bogdan reports 40
 * hours each month with 5 illness days in November; Celina reports only March, 30 hours as an
 * auxiliary pioneer; Dawid never submits. Tests answer the dialogs through the host and read
 * results from the view models, the group service or the settings store.
 */
using CongregationDirectoryManager.Core.Features.MinistryReporting.Application;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupList;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;
using CongregationDirectoryManager.Core.Features.Reports.CongregationAnalysis.Application;
using CongregationDirectoryManager.Core.Features.Reports.Groups.Application;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Application;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Features.MinistryReporting.ViewModels;
using CongregationDirectoryManager.Desktop.Features.Reports.Pioneers.ViewModels;
using CongregationDirectoryManager.Tests.Publishers;
using JwPdfManagement.Documents.S21;
using Xunit;
using P = CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.ServiceParticipation;

namespace CongregationDirectoryManager.Tests.Reports;

/// <summary>
/// Each report on publishers and monthly reports entered through the program's own services:
/// Anna (group 1), Bogdan (group 1, regular pioneer), Celina (group 2), Dawid (group 2, no reports).
/// </summary>
public sealed class ReportJobsTests : IDisposable
{
    /// <summary>
    /// The month several tests select.
    /// </summary>
    private static readonly ServiceMonthSelection March = new(2025, ServiceMonth.March);
    private readonly PublisherHost _host = new();
    private readonly string _anna, _bogdan, _celina, _dawid;

    public ReportJobsTests()
    {
        // Two groups, numbered 1 and 2.
        _host.Groups.CreateGroup(2025);
        _host.Groups.CreateGroup(2025);
        _anna = _host.Add("Anna Nowak", group: 1);
        _bogdan = _host.Add("Bogdan Lis", group: 1, AppointmentType.RegularPioneer);
        _celina = _host.Add("Celina Wrona", group: 2);
        _dawid = _host.Add("Dawid Sowa", group: 2);
        foreach (var month in ServiceMonthNames.All)
        {
            Month(_anna, month, P.Participated, studies: "1");
            Month(_bogdan, month, P.Participated, hours: 40, illness: month == ServiceMonth.November ? 5 : null);
            Month(_dawid, month, P.NotSubmitted);
        }

        Month(_celina, ServiceMonth.March, P.Participated, hours: 30, aux: true);
        // Saved after the loop, so it overwrites Anna's February.
        Month(_anna, ServiceMonth.February, P.NotSubmitted);
    }

    /// <summary>
    /// Every month is saved for 2025; hours, studies, the auxiliary flag and illness days are
    /// optional.
    /// </summary>
    private void Month(string key, ServiceMonth month, P participation, int? hours = null, string studies = "", bool aux = false, int? illness = null) =>
        _host.Repository.SaveMonth(key, new MonthEditData(2025, month, participation, studies, aux, hours, null, IllnessDays: illness));

    /// <summary>
    /// Each access makes a new inert navigator.
    /// </summary>
    private IKartotekaNavigator Navigator => _host.Fake<IKartotekaNavigator>();

    [Fact]
    public void Ministry_report_shows_categories_group_cards_and_totals_and_steps_months()
    {
        var browser = new MinistryReportBrowserViewModel(
            new MinistryReportViewModel(_host.Repository, new MinistryReportService(), _host.Years, _host.Reporter));
        browser.Inner.SelectedMonth = March;

        var groups = browser.CompositeCards.Cast<GroupReport>().ToList();
        // In March, group 1 has Anna as a publisher and Bogdan as a regular pioneer with his 40
        // hours.
        Assert.Equal((new CategoryFigures(1, 1, null), new CategoryFigures(1, 0, 40)), (groups[0].Publishers, groups[0].RegularPioneers));
        // Group 2 has Celina as an auxiliary pioneer with 30 hours.
        Assert.Equal((new CategoryFigures(1, 0, 30), 1), (groups[1].AuxiliaryPioneers, groups[1].PublishersReceived));
        // Four publishers, only Dawid without a report, three active.
        Assert.Equal((4, 1, 3), (browser.Report!.Summary.TotalPublishers, browser.Report.Summary.NoReportCount, browser.Report.Summary.ActivePublishers));
        Assert.Equal("Marzec 2025", browser.SelectedMonthDisplay);

        browser.PreviousMonthCommand.Execute(null);
        Assert.Equal(ServiceMonth.February, browser.Inner.SelectedMonth!.Value.Month);
        // In February, Anna's NotSubmitted adds to Dawid's, giving 2, and no plain publisher
        // report is left.
        Assert.Equal((2, 0), (browser.Report!.Summary.NoReportCount, browser.Report.Summary.Publishers.ReportCount));
    }

    [Fact]
    public async Task Service_groups_report_lists_members_and_writes_the_group_list_pdf()
    {
        string pdf = Path.Combine(_host.Directory, "grupy.pdf");
        // The export options and the save path are answered, so the command writes the file
        // without a real dialog.
        _host.Answer<GroupListExportOptions?>("ShowGroupListExportOptionsAsync", new GroupListExportOptions(new DateOnly(2025, 3, 1), false));
        _host.Answer<string?>("SaveFileAsync", pdf);
        var flow = new GroupListExportFlow(_host.Dialogs, _host.Settings, _host.Reporter, new GroupListExportService(_host.Groups));
        var report = new ServiceGroupsReportViewModel(_host.Groups, _host.Years, Navigator, _host.Reporter, _host.Settings, flow);

        // Members are listed group by group.
        Assert.Equal([["Anna Nowak", "Bogdan Lis"], ["Celina Wrona", "Dawid Sowa"]], report.Groups.Select(g => g.Members.Select(m => m.DisplayName)));
        report.SearchText = "bogdan";
        // The search narrows the group's member page to the match.
        Assert.Equal(["Bogdan Lis"], report.Groups[0].MembersPage.PageItems.Select(m => m.DisplayName));

        await report.GenerateGroupListPdfCommand.ExecuteAsync(null);
        // A non-empty file shows the PDF was written.
        Assert.True(new FileInfo(pdf).Length > 0);
    }

    [Fact]
    public async Task Pioneer_list_shows_regular_and_auxiliary_pioneers_and_adds_from_the_candidates()
    {
        var browser = new PioneerListBrowserViewModel(
            new PioneerListViewModel(_host.Repository, new PioneerListService(), _host.Years, Navigator, _host.Dialogs, _host.Reporter));
        browser.Inner.SelectedMonth = March;
        Assert.Equal(["Bogdan Lis"], browser.RegularPioneers.Select(p => p.DisplayName));
        Assert.Equal(["Celina Wrona"], browser.AuxiliaryPioneers.Select(p => p.DisplayName));

        IReadOnlyList<PublisherPickerItem>? offered = null;
        // Records the candidates offered (argument index 1) and picks Anna.
        _host.Answers["ShowPublisherPickerAsync"] = a => { offered = (IReadOnlyList<PublisherPickerItem>)a[1]!; return Task.FromResult<IReadOnlyList<string>>([_anna]); };
        await browser.Inner.AddAuxiliaryPioneerCommand.ExecuteAsync(null);

        // Bogdan, already a regular pioneer, and Celina, already auxiliary in March, are not
        // offered.
        Assert.Equal(["Anna Nowak", "Dawid Sowa"], offered!.Select(c => c.DisplayName));
        Assert.Equal(["Anna Nowak", "Celina Wrona"], browser.AuxiliaryPioneers.Select(p => p.DisplayName));
        // Index 1 is Celina.
        browser.RemoveAuxiliaryPioneerCommand.Execute(browser.AuxiliaryPioneers[1]);
        Assert.Equal(["Anna Nowak"], browser.AuxiliaryPioneers.Select(p => p.DisplayName));
    }

    [Fact]
    public async Task Inactive_list_holds_the_detected_and_the_moved_and_puts_them_in_a_groups_care()
    {
        // Celina is moved by hand; Ewa is moved and then transferred, so she is left off the list.
        _host.Edit.MoveToInactive(_celina);
        var moved = _host.Add("Ewa Kos");
        _host.Edit.MoveToInactive(moved);
        _host.Transfers.Transfer(new TransferRequest(moved, new DateOnly(2025, 3, 1), new ServiceMonthPosition(2025, 5), new TransferDetails("", "", "", null)));
        var list = new InactivePublisherListViewModel(_host.Repository, new InactivePublisherListService(), _host.Groups,
            _host.Years, _host.Settings, Navigator, _host.Dialogs, _host.Reporter);

        // Dawid, who never reports, appears without being moved.
        Assert.Equal(["Celina Wrona", "Dawid Sowa"], list.Items.Select(i => i.DisplayName));
        _host.Answer<string?>("ShowGroupPickerAsync", "Grupa 1");
        await list.AddToGroupCommand.ExecuteAsync(list.Items[0]);
        Assert.Equal(["Celina Wrona"], _host.Groups.ListGroups(2025).Groups[0].InactiveMembers.Select(m => m.DisplayName));
        // No status message means no error was reported.
        Assert.Empty(_host.Status);
    }

    [Fact]
    public void Pioneer_analysis_rates_the_year_summarises_illness_and_saves_the_help_note()
    {
        var analysis = new PioneerAnalysisViewModel(new DbPioneerAnalysisService(_host.Factory, _host.Settings),
            _host.Years, Navigator, _host.Reporter, _host.Settings);

        Assert.Equal(11, analysis.SelectedMonthOrdinal); // the last month reported
        var row = Assert.Single(analysis.Rows);
        // 12 months × 40 hours = 480.
        Assert.Equal(("Bogdan Lis", "480", "Poniżej progu rocznego"), (row.DisplayName, row.ServiceHoursDisplay, row.StatusLabel));
        // November's 5 illness days fall in the first half of the year.
        Assert.Equal("I półrocze: Listopad (5d)", row.IllnessLabel);

        row.EditHelpNotes = "Rozmowa o grafiku";
        // The note is saved and the rows rebuilt, so the assertions below read the stored note.
        row.SaveHelpCommand.Execute(null);
        Assert.Equal("Rozmowa o grafiku", Assert.Single(analysis.Rows).EditHelpNotes);
        Assert.True(analysis.Rows[0].HasHelpNote);
        Assert.Empty(_host.Status);
    }

    [Fact]
    public void Congregation_analysis_shows_each_group_with_its_auxiliary_months_and_keeps_its_options()
    {
        // A publisher in group 2 with a later service start and reports only after the first three
        // months; she is not among the irregular.
        var december = _host.Add("Ewa Kos", group: 2);
        _host.Repository.SaveServiceStartMonth(december, 2025, 3);
        foreach (var month in ServiceMonthNames.All.Skip(3))
        {
            Month(december, month, P.Participated);
        }

        var analysis = new CongregationAnalysisReportViewModel(new CoVisitProjectionService(_host.Factory), _host.Years,
            Navigator, _host.Reporter, _host.Settings, _host.Fake<ICircuitOverseerVisitExportService>(), _host.Dialogs);

        Assert.Equal(2, analysis.Groups.Count);
        // Group 1: Bogdan under pioneers, and Anna irregular for her missed February.
        Assert.Equal("Bogdan Lis", Assert.Single(analysis.SelectedGroup!.Pioneers).DisplayName);
        Assert.Equal("Anna Nowak", Assert.Single(analysis.SelectedGroup!.Irregular).DisplayName);
        analysis.NextGroupCommand.Execute(null);
        Assert.Equal(["Celina Wrona", "Dawid Sowa"], analysis.SelectedGroup!.Irregular.Select(m => m.DisplayName));
        // Group 2 has auxiliary service in one month only, March.
        var march = Assert.Single(analysis.SelectedGroup!.AuxByMonth);
        Assert.Equal(["Celina Wrona"], march.Members.Select(m => m.DisplayName));

        // Setting the option writes it to the settings store at once and leaves group 2 selected.
        analysis.IncludeOutOfRangePioneers = true;
        Assert.True(_host.Settings.Get(AppSettingKeys.CongregationAnalysisIncludeOutOfRangePioneers));
        Assert.Equal(2, analysis.SelectedGroup!.Number);
    }

    public void Dispose() => _host.Dispose();
}
