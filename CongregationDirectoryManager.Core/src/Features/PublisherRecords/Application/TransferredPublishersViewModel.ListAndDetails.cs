/*
 * Drives a read-only screen of transferred publishers. Reload fetches them from the transfer
 * service, wraps each in a row and lets ApplySearch fill Rows, restoring the earlier selection by
 * publisher key. A change of SelectedRow fills the detail texts and finds the matching Publisher
 * in the publisher list by key. It then rebuilds the year lists, month rows, personal and contact
 * rows, and the linked documents. Each command reads the selected row, asks through a dialog, runs
 * the change with RunSafelyAsync on a background thread and reloads; return, undo and delete
 * refresh the publisher list first. Month rows depend on SelectedYear, which RebuildYears sets, so
 * years are rebuilt before months are shown.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Globalization;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using JwPdfManagement.Documents.S21;

using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>
/// Pregled prenesenih (<see cref="TransferredPublisher"/>): seznam z iskanjem in
/// podrobnosti izbranega z letniki kartoteke, osebnimi podatki in dokumenti.
/// </summary>
/// <remarks>
/// Samo za branje; prenesenega je mogoče vrniti, prenos razveljaviti ali ga trajno izbrisati.
/// </remarks>
public sealed partial class TransferredPublishersViewModel : ObservableObject
{
    /// <summary>
    /// Supplies the transferred list and carries out return, undo, permanent delete and detail
    /// saves.
    /// </summary>
    private readonly IPublisherTransferService _transfers;
    /// <summary>
    /// Provides the active service year and the full publisher catalogue used for card and personal
    /// data lookups. It is refreshed after commands that change that catalogue.
    /// </summary>
    private readonly PublisherListViewModel _publishers;
    private readonly IContactInfoStore _contacts;
    private readonly IKartotekaExportService _export;
    private readonly IGroupManagementService _groups;
    private readonly IDialogService _dialogs;
    private readonly IStatusReporter _status;
    private readonly TimeProvider _time;

    /// <summary>
    /// Holds only the rows passing the current search; ApplySearch clears and refills it from _all.
    /// </summary>
    public ObservableCollection<TransferredPublisherRowViewModel> Rows { get; } = [];

    [ObservableProperty]
    public partial string SearchText { get; set; } = "";

    /// <summary>
    /// Unfiltered rows from the last Reload, so typing in the search box filters in memory without
    /// asking the service again.
    /// </summary>
    private List<TransferredPublisherRowViewModel> _all = [];

    /// <summary>
    /// Every command's CanExecute is HasSelection, so each change re-evaluates all five commands;
    /// OnSelectedRowChanged rebuilds the whole detail area from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelection))]
    [NotifyCanExecuteChangedFor(nameof(EditDetailsCommand))]
    [NotifyCanExecuteChangedFor(nameof(ReturnCommand))]
    [NotifyCanExecuteChangedFor(nameof(UndoCommand))]
    [NotifyCanExecuteChangedFor(nameof(DeletePermanentlyCommand))]
    [NotifyCanExecuteChangedFor(nameof(ExportS21Command))]
    public partial TransferredPublisherRowViewModel? SelectedRow { get; set; }

    public bool HasSelection => SelectedRow is not null;

    /// <summary>
    /// Reflects the unfiltered count, so a search with no matches leaves it false.
    /// </summary>
    [ObservableProperty]
    public partial bool IsEmpty { get; private set; } = true;

    [ObservableProperty]
    public partial string PageSubtitle { get; private set; } = "";

    /// <summary>
    /// Formatted with a count of zero until the first Reload replaces it.
    /// </summary>
    [ObservableProperty]
    public partial string StatusText { get; private set; } = string.Format(
        CultureInfo.CurrentCulture,
        Strings.TransferredStatusFormat,
        0);

    // --- podatki izbranega: porazdeljeni po zavihkih -------------------------
    [ObservableProperty]
    public partial string TransferDateText { get; private set; } = "";

    [ObservableProperty]
    public partial string LastMonthText { get; private set; } = "";

    [ObservableProperty]
    public partial string DestinationText { get; private set; } = "";

    [ObservableProperty]
    public partial string SecretaryText { get; private set; } = "";

    [ObservableProperty]
    public partial string NotesText { get; private set; } = "";

    [ObservableProperty]
    public partial int SelectedTabIndex { get; set; }

    /// <summary>
    /// Card years in the order of the person's CardYears; ExportYears holds the same years in
    /// reverse order.
    /// </summary>
    public ObservableCollection<int> Years { get; } = [];

    public ObservableCollection<TransferredMonthRow> MonthRows { get; } = [];

    [ObservableProperty]
    public partial int SelectedYear { get; set; }

    /// <summary>
    /// True only when the person has card years and the matching Publisher was found in the
    /// catalogue, since months and exports read that Publisher.
    /// </summary>
    [ObservableProperty]
    public partial bool HasCards { get; private set; }

    public ObservableCollection<TransferredExportYear> ExportYears { get; } = [];

    public Documents.Application.LinkedDocumentsViewModel Documents { get; }

    [ObservableProperty]
    public partial string ReadOnlyHint { get; private set; } = "";

    public ObservableCollection<TransferredInfoRow> PersonRows { get; } = [];

    public ObservableCollection<TransferredInfoRow> ContactRows { get; } = [];

    public ObservableCollection<TransferredInfoRow> EmergencyRows { get; } = [];

    /// <summary>
    /// Tab index whose selection switches the documents view model to active.
    /// </summary>
    public const int DocumentsTabIndex = 2;

    public TransferredPublishersViewModel(
        IPublisherTransferService transfers,
        PublisherListViewModel publishers,
        IContactInfoStore contacts,
        IKartotekaExportService export,
        IGroupManagementService groups,
        IDialogService dialogs,
        IStatusReporter status,
        LinkedDocumentsViewModel documents,
        TimeProvider? timeProvider = null)
    {
        // Every dependency but the time provider is required; a missing clock falls back to
        // TimeProvider.System.
        ArgumentNullException.ThrowIfNull(transfers);
        ArgumentNullException.ThrowIfNull(publishers);
        ArgumentNullException.ThrowIfNull(contacts);
        ArgumentNullException.ThrowIfNull(export);
        ArgumentNullException.ThrowIfNull(groups);
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(documents);
        _transfers = transfers;
        _publishers = publishers;
        _contacts = contacts;
        _export = export;
        _groups = groups;
        _dialogs = dialogs;
        _status = status;
        _time = timeProvider ?? TimeProvider.System;
        Documents = documents;
    }

    /// <summary>Ponovno naloži podatke iz baze in ohrani izbiro, če je še med prikazanimi.</summary>
    public void Reload()
    {
        // Captured before _all is replaced, because the new row objects differ from the old ones
        // and the selection is restored by key, not by reference.
        var keepKey = SelectedRow?.Person.PublisherKey;

        _all = [.. _transfers.ListTransferred().Select(p => new TransferredPublisherRowViewModel(p))];
        IsEmpty = _all.Count == 0;
        // Shows the total and the number of rows flagged IsToSend; for example, 5 rows with 2
        // flagged give the arguments 5 and 2.
        PageSubtitle = string.Format(
            CultureInfo.CurrentCulture,
            Strings.TransferredPageSubtitleFormat,
            _all.Count,
            _all.Count(r => r.IsToSend));
        StatusText = string.Format(CultureInfo.CurrentCulture, Strings.TransferredStatusFormat, _all.Count);

        // The rows are new objects, so the selection assignment in ApplySearch fires the change
        // handler and refreshes all details even when the same person stays selected.
        ApplySearch(keepKey);
    }

    /// <summary>Ponovno naloži dokumente izbranega.</summary>
    public void RefreshDocuments() => Documents.Show(TargetOf(SelectedRow));

    /// <summary>Vrne izbranega med aktivne oznanjevalce.</summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task ReturnAsync()
    {
        // The row is read once, so the rest of the method keeps working on the same person across
        // the awaits even if the selection changes meanwhile.
        if (SelectedRow is not { } row)
        {
            return;
        }

        var person = row.Person;

        // The return dialog offers the groups of the year the chosen first month falls in.
        var result = await _dialogs.ShowTransferReturnDialogAsync(new TransferReturnDialogContext(
            person.DisplayName,
            person.TransferDate,
            person.LastServiceMonth,
            Today(),
            year => [.. _groups.ListGroups(year).Groups.Select(g => g.Number)]));
        // A null result means the dialog was cancelled and nothing is changed.
        if (result is null)
        {
            return;
        }

        // Carries the dialog's choices: return date, first service month, whether to return as
        // inactive, and the group number.
        var request = new ReturnRequest(
            person.PublisherKey,
            result.ReturnDate,
            result.FirstServiceMonth,
            result.AsInactive,
            result.GroupNumber);
        // RunSafelyAsync turns a failure into a status error instead of throwing, so the reload
        // below runs whether or not the return succeeded.
        await RunSafelyAsync(
            () => _transfers.Return(request),
            string.Format(CultureInfo.CurrentCulture, Strings.TransferredReturnDoneFormat, person.DisplayName));
        await ReloadAllAsync();
    }

    /// <summary>
    /// Razveljavi zadnje pošiljanje. Možno le, dokler je zadnje leto službe še
    /// aktivno leto.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task UndoAsync()
    {
        if (SelectedRow is not { } row)
        {
            return;
        }

        var person = row.Person;
        // Undo is allowed only while the last service month belongs to the active service year; a
        // last month in any earlier year shows an error and changes nothing.
        if (person.LastServiceMonth.ServiceYear != _publishers.ActiveYear)
        {
            await _dialogs.ShowErrorAsync(
                Strings.TransferredUndoExpiredTitle,
                Strings.TransferredUndoExpired);
            return;
        }

        if (!await _dialogs.ShowConfirmAsync(
                Strings.TransferredUndoTitle,
                string.Format(CultureInfo.CurrentCulture, Strings.TransferredUndoConfirmText, person.DisplayName)))
        {
            return;
        }

        // The active year is passed along, so the undo applies to the year the check above just
        // confirmed.
        await RunSafelyAsync(
            () => _transfers.UndoTransfer(person.PublisherKey, _publishers.ActiveYear),
            string.Format(CultureInfo.CurrentCulture, Strings.TransferredUndoDoneFormat, person.DisplayName));
        await ReloadAllAsync();
    }

    /// <summary>Trajno izbriše prenesenega.</summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task DeletePermanentlyAsync()
    {
        if (SelectedRow is not { } row)
        {
            return;
        }

        var person = row.Person;
        // Permanent: the user types the publisher's name to confirm.
        if (!await _dialogs.ShowTypeToConfirmDeleteAsync(
                Strings.TransferredDeleteTitle,
                string.Format(CultureInfo.CurrentCulture, Strings.TransferredDeleteConfirmText, person.DisplayName),
                person.DisplayName))
        {
            return;
        }

        // The key is taken from the captured person, not from SelectedRow, which may have changed
        // during the confirmation dialog.
        await RunSafelyAsync(
            () => _transfers.DeletePermanently(person.PublisherKey),
            string.Format(CultureInfo.CurrentCulture, Strings.TransferredDeleteDoneFormat, person.DisplayName));
        await ReloadAllAsync();
    }

    /// <summary>Uredi podatke prenosa (cilj, kontakt tajnika, opomba).</summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task EditDetailsAsync()
    {
        if (SelectedRow is not { } row)
        {
            return;
        }

        var person = row.Person;

        // The transfer itself is recorded; only its details are edited, so the preview has nothing
        // to clear.
        var result = await _dialogs.ShowTransferDialogAsync(new TransferDialogContext(
            person.DisplayName,
            Today(),
            (_, _) => new TransferPreview(person.WasInactive, [], []),
            new TransferDialogResult(person.TransferDate, person.LastServiceMonth, person.Details)));
        if (result is null)
        {
            return;
        }

        // Saving details leaves the catalogue untouched, so only this page reloads and the
        // publisher list is not refreshed.
        await RunSafelyAsync(() => _transfers.SaveDetails(person.PublisherKey, result.Details));
        Reload();
    }

    /// <summary>Izvozi kartoteko izbranega za izbrano leto.</summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task ExportS21Async(TransferredExportYear? item)
    {
        // The export year arrives as the command parameter; a null item or no selection ends
        // quietly.
        if (SelectedRow is not { } row || item is null)
        {
            return;
        }

        // The suggested file name joins the row's display name and the chosen year; a null path
        // means the save dialog was cancelled.
        var path = await _dialogs.SaveFileAsync(Strings.ExportS21, $"{row.DisplayName} {item.Year}.pdf", ".pdf", "PDF");
        if (path is null)
        {
            return;
        }

        // Unlike RunSafelyAsync, an export failure is shown in an error dialog with the exception
        // message, and success goes to the status line.
        try
        {
            await _export.ExportPublisherAsync(row.Person.PublisherKey, item.Year, path);
            _status.Report(StatusSeverity.Success, Strings.S21ExportSuccess);
        }
        catch (Exception ex)
        {
            await _dialogs.ShowErrorAsync(Strings.S21ExportFailureTitle, ex.Message);
        }
    }

    // --- notranje ------------------------------------------------------------
    /// <summary>
    /// Runs a change off the UI thread; a failure goes to the status line as an error, a success
    /// reports <paramref name="doneMessage"/> when one is given.
    /// </summary>
    private async Task RunSafelyAsync(Action action, string? doneMessage = null)
    {
        try
        {
            // Runs the synchronous service call on the thread pool; an exception thrown there
            // resurfaces at the await and is caught below.
            await Task.Run(action);
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
            return;
        }

        // Success is reported only when a message was given; EditDetailsAsync passes none.
        if (doneMessage is not null)
        {
            _status.Report(StatusSeverity.Success, doneMessage);
        }
    }

    /// <summary>
    /// A return, undo or delete changes the catalogue too, so the publisher list reloads before
    /// this page does.
    /// </summary>
    private async Task ReloadAllAsync()
    {
        // Awaited first so that the FindPublisher lookups triggered by the following Reload see
        // the updated catalogue.
        await _publishers.RefreshPreservingSelectionAsync();
        Reload();
    }

    /// <summary>
    /// Filter po podnizu v iskalnem besedilu vrstice, brez razlikovanja
    /// diakritičnih znakov.
    /// </summary>
    private void ApplySearch(string? keepKey)
    {
        // Trimmed and diacritic-folded; matching is ordinal and case-sensitive, so it only works
        // when the row's SearchText is in the same folded form.
        var needle = DiacriticFolding.Fold(SearchText.Trim());
        // A search that is empty after trimming shows _all itself, unfiltered.
        var shown = needle.Length == 0
            ? _all
            : _all.Where(r => r.SearchText.Contains(needle, StringComparison.Ordinal)).ToList();

        // Clearing the selection first means Rows never holds a selection pointing at a removed
        // row. The final assignment then always counts as a change unless the result is null
        // again.
        SelectedRow = null;
        Rows.Clear();
        foreach (var r in shown)
        {
            Rows.Add(r);
        }

        // Prefers the row with the kept key, otherwise the first row; with no rows the selection
        // stays null and the details are blanked.
        SelectedRow = Rows.FirstOrDefault(r => r.Person.PublisherKey == keepKey)
                      ?? Rows.FirstOrDefault();
    }

    /// <summary>
    /// A linear search of AllPublishers by key. It returns null for a null person or one missing
    /// from the catalogue, which leaves cards and personal data empty.
    /// </summary>
    private Publisher? FindPublisher(TransferredPublisher? person)
        => person is null
            ? null
            : _publishers.AllPublishers.FirstOrDefault(p => p.Key == person.PublisherKey);

    /// <summary>
    /// The link target uses PublisherId, while every other lookup here uses PublisherKey.
    /// </summary>
    private static LinkTarget? TargetOf(TransferredPublisherRowViewModel? row)
        => row is null
            ? null
            : new LinkTarget(LinkTargetKind.Publisher, row.Person.PublisherId, row.DisplayName);

    private void RebuildYears(TransferredPublisher? person, Publisher? publisher)
    {
        Years.Clear();
        ExportYears.Clear();
        // A null person gives an empty year list, which also clears both collections.
        var cardYears = person?.CardYears ?? [];
        foreach (var year in cardYears)
        {
            Years.Add(year);
        }

        // Export choices are listed in reverse order of CardYears.
        foreach (var year in cardYears.Reverse())
        {
            ExportYears.Add(
                new TransferredExportYear(year, string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.TransferredExportYearFormat,
                    year)));
        }

        HasCards = cardYears.Count > 0 && publisher is not null;
        // Picks the year of the last service month if it has a card, otherwise the last entry of
        // CardYears, or 0 when there are none. For example, with CardYears A, B, C and a last
        // month in B it picks B; with a last month outside the list it picks C.
        var selected = person is not null && cardYears.Contains(person.LastServiceMonth.ServiceYear)
            ? person.LastServiceMonth.ServiceYear
            : cardYears.LastOrDefault();
        // Isto leto bi ne sprožilo SelectedYearChanged, starih vrstic pa ne bi zamenjalo.
        if (SelectedYear == selected)
        {
            RebuildMonths();
        }
        else
        {
            SelectedYear = selected;
        }
    }

    /// <summary>
    /// Reads SelectedRow and SelectedYear, so both must already be set; the card is the selected
    /// publisher's ServiceYearCard for that year.
    /// </summary>
    private void RebuildMonths()
    {
        MonthRows.Clear();
        var card = FindPublisher(SelectedRow?.Person)?.ServiceYearCards
            .FirstOrDefault(c => c.ServiceYear == SelectedYear);
        // IsDefaultOrEmpty also covers an uninitialised ImmutableArray, leaving the month list
        // empty instead of throwing.
        if (card is null || card.Months.IsDefaultOrEmpty)
        {
            return;
        }

        var bounds = card.Bounds;
        foreach (var month in card.Months)
        {
            // The month key becomes an ordinal, and the card's bounds mark months outside the
            // service period as locked.
            var ordinal = ServiceMonthOrdinal.ToOrdinal(month.ServiceMonthKey);
            var locked = bounds.IsOutside(ordinal);
            MonthRows.Add(new TransferredMonthRow(
                MonthLabel: PioneerPeriodFormatting.MonthYearLabel(ordinal, card.ServiceYear),
                Participated: month.Participation == ServiceParticipation.Participated,
                ServiceText: month.Participation == ServiceParticipation.NotSubmitted
                    ? Strings.TransferredNotSubmitted
                    : "—",
                BibleStudies: month.BibleStudies ?? "",
                AuxiliaryPioneer: month.AuxiliaryPioneer,
                Hours: month.Hours?.ToString(CultureInfo.CurrentCulture) ?? "",
                Remarks: month.Remarks ?? "",
                IsLocked: locked,
                LockTooltip: locked ? LockReason(bounds, ordinal, card.ServiceYear) : "",
                HasKeptEntry: locked && HasEntries(month)));
        }
    }

    /// <summary>Razlog, zakaj je mesec zaklenjen: pred začetkom službe ali po prenosu.</summary>
    private static string LockReason(ServiceBounds bounds, int ordinal, int year)
    {
        // The before-start tooltip needs a Start value; without one the method falls through to
        // the after-transfer wording.
        if (bounds.IsBeforeStart(ordinal) && bounds.Start is { } firstApplicable)
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                Strings.BeforeServiceStartTooltipFormat,
                PioneerPeriodFormatting.MonthYearLabel(firstApplicable, year));
        }

        // An End of null or -1 selects the whole-year tooltip; any other End is named as the last
        // applicable month.
        return bounds.End is { } lastApplicable and not -1
            ? string.Format(
                CultureInfo.CurrentCulture,
                Strings.AfterTransferTooltipFormat,
                PioneerPeriodFormatting.MonthYearLabel(lastApplicable, year))
            : Strings.AfterTransferWholeYearTooltip;
    }

    /// <summary>Ali ima mesec kakršenkoli vnos.</summary>
    private static bool HasEntries(MonthlyRecord month)
        => month.Participation != ServiceParticipation.None
           || month.AuxiliaryPioneer
           || month.Hours is not null
           || !string.IsNullOrWhiteSpace(month.BibleStudies)
           || !string.IsNullOrWhiteSpace(month.Remarks);

    /// <summary>
    /// All three lists are cleared even when no publisher is found, so the previous person's data
    /// never lingers.
    /// </summary>
    private void RebuildPersonalData(Publisher? publisher)
    {
        PersonRows.Clear();
        ContactRows.Clear();
        EmergencyRows.Clear();
        if (publisher is null)
        {
            return;
        }

        PersonRows.Add(new TransferredInfoRow(Strings.TransferredFieldName, Dash(publisher.PersonName)));
        PersonRows.Add(new TransferredInfoRow(Strings.FieldBirthDate, Dash(publisher.DateOfBirth)));
        PersonRows.Add(new TransferredInfoRow(Strings.FieldBaptismDate, Dash(publisher.DateOfBaptism)));
        PersonRows.Add(new TransferredInfoRow(Strings.GenderLabel, publisher.Gender switch
        {
            Gender.Male => Strings.GenderMale,
            Gender.Female => Strings.GenderFemale,
            _ => "—"
        }));

        // Several phones or e-mails are joined with a comma; an empty list joins to an empty
        // string and is shown as a dash.
        var contact = _contacts.Get(publisher);
        ContactRows.Add(new TransferredInfoRow(Strings.AddressLabel, Dash(contact.Address)));
        ContactRows.Add(new TransferredInfoRow(Strings.PhoneLabel, Dash(string.Join(", ", contact.Phones))));
        ContactRows.Add(new TransferredInfoRow(Strings.EmailLabel, Dash(string.Join(", ", contact.Emails))));
        // Adds one row per emergency contact, with the contact's name as the label and the phone
        // as the value.
        foreach (var e in contact.EmergencyContacts)
        {
            EmergencyRows.Add(new TransferredInfoRow(Dash(e.Name), Dash(e.Phone)));
        }
    }

    /// <summary>
    /// Takes the local date from the injected TimeProvider, which is the system clock unless
    /// another was passed in.
    /// </summary>
    private DateOnly Today() => DateOnly.FromDateTime(_time.GetLocalNow().Date);

    /// <summary>Formatira datum kot <c>dd.MM.yyyy</c>.</summary>
    internal static string FormatDate(DateOnly date)
        => date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

    /// <summary>
    /// Formats a position with its own service year, unlike the month rows, which use the card's
    /// year.
    /// </summary>
    private static string MonthLabel(ServiceMonthPosition position)
        => PioneerPeriodFormatting.MonthYearLabel(position.Ordinal, position.ServiceYear);

    /// <summary>Prazna vrednost je na zaslonu označena s pomišljajem.</summary>
    private static string Dash(string? text) => string.IsNullOrWhiteSpace(text) ? "—" : text!;

    /// <summary>
    /// A new search keeps the current person selected when that person still matches.
    /// </summary>
    partial void OnSearchTextChanged(string value) => ApplySearch(SelectedRow?.Person.PublisherKey);

    /// <summary>
    /// Clears every text when nothing is selected; Dash turns missing transfer details into a dash.
    /// </summary>
    partial void OnSelectedRowChanged(TransferredPublisherRowViewModel? value)
    {
        var p = value?.Person;
        TransferDateText = p is null ? "" : FormatDate(p.TransferDate);
        LastMonthText = p is null ? "" : MonthLabel(p.LastServiceMonth);
        DestinationText = Dash(p?.Details.DestinationCongregation);
        SecretaryText = Dash(p?.Details.SecretaryContact);
        NotesText = Dash(p?.Details.Notes);
        ReadOnlyHint = p is null
            ? ""
            : string.Format(CultureInfo.CurrentCulture, Strings.TransferredReadOnlyHintFormat, MonthLabel(p.LastServiceMonth));

        // The years are rebuilt before the personal data, and RebuildYears ends by rebuilding or
        // reselecting months for the new person.
        var publisher = FindPublisher(p);
        RebuildYears(p, publisher);
        RebuildPersonalData(publisher);
        Documents.Show(TargetOf(value));
    }

    /// <summary>
    /// The documents view is active only while its tab is selected.
    /// </summary>
    partial void OnSelectedTabIndexChanged(int value)
        => Documents.IsActive = value == DocumentsTabIndex;

    /// <summary>
    /// Setting the same year raises no change, which is why RebuildYears calls RebuildMonths
    /// directly in that case.
    /// </summary>
    partial void OnSelectedYearChanged(int value) => RebuildMonths();
}
