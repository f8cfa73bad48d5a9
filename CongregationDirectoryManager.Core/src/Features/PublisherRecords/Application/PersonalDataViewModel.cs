/*
 * Backs the personal data view of the publisher selected in the shared PublisherListViewModel. It
 * copies that row's record into read-only observable properties and lets three sections be edited
 * through separate drafts: the S-21 fields, the contact block and the emergency contacts. It also
 * runs the removal, month-change, transfer, restore and permanent-delete workflows. Every path
 * that changes the selection or the stored data ends in SeedFromSelection, which raises the
 * derived properties, re-evaluates every command's CanExecute and reloads the displayed values.
 * Contact and emergency saves both read the current ContactInfo from the store and replace only
 * their own part of it. Failures are reported on the status line, and the displayed state is left
 * as it was.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

/// <summary>
/// The one view model behind the Personal data view: the S-21 fields (name,
/// birth and baptism dates, appointments, hope) edited field by field, plus the
/// contact block — permanent address, phones, e-mails, and the emergency
/// contacts, saved as one info record through <see cref="IContactInfoStore"/>.
/// </summary>
public sealed partial class PersonalDataViewModel : ObservableObject
{
    /// <summary>
    /// Used for restore, permanent delete and the S-21 save, which returns the key to use from then
    /// on.
    /// </summary>
    private readonly IPublisherRepository _repository;
    /// <summary>
    /// Read on every seed and before each contact or emergency save; written only through
    /// TrySaveContactInfo.
    /// </summary>
    private readonly IContactInfoStore _contactStore;
    private readonly IStatusReporter _statusReporter;
    private readonly IDialogService _dialogService;
    private readonly IDocumentService _documentService;
    private readonly IDocumentsNavigator _documentsNavigator;
    /// <summary>
    /// Every "today" in this class comes from here: age and years-baptized texts, the default
    /// removal month and the dates handed to the dialogs. A fixed provider therefore gives
    /// repeatable results.
    /// </summary>
    private readonly TimeProvider _timeProvider;
    private readonly IPublisherTransferService _transferService;
    private readonly IPublisherRemovalService _removalService;
    /// <summary>
    /// Used only by TryAddToOutsiders, after a soft delete whose dialog asked to log the person as
    /// an outsider.
    /// </summary>
    private readonly Outsiders.Domain.IOutsiderService _outsiderService;

    /// <summary>
    /// Throws on any null dependency except timeProvider, where null means the system clock. It
    /// subscribes to selection changes before the first seed, so a row that is already selected is
    /// shown at once.
    /// </summary>
    public PersonalDataViewModel(
        PublisherListViewModel publishers,
        IPublisherRepository repository,
        IContactInfoStore contactStore,
        IStatusReporter statusReporter,
        IDialogService dialogService,
        IDocumentService documentService,
        IDocumentsNavigator documentsNavigator,
        IPublisherTransferService transferService,
        IPublisherRemovalService removalService,
        Outsiders.Domain.IOutsiderService outsiderService,
        TimeProvider? timeProvider = null)
    {
        _transferService = transferService ?? throw new ArgumentNullException(nameof(transferService));
        _removalService = removalService ?? throw new ArgumentNullException(nameof(removalService));
        _outsiderService = outsiderService ?? throw new ArgumentNullException(nameof(outsiderService));

        ArgumentNullException.ThrowIfNull(publishers);
        ArgumentNullException.ThrowIfNull(repository);
        ArgumentNullException.ThrowIfNull(contactStore);
        ArgumentNullException.ThrowIfNull(statusReporter);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(documentService);
        ArgumentNullException.ThrowIfNull(documentsNavigator);

        Publishers = publishers;
        _repository = repository;
        _contactStore = contactStore;
        _statusReporter = statusReporter;
        _dialogService = dialogService;
        _documentService = documentService;
        _documentsNavigator = documentsNavigator;
        _timeProvider = timeProvider ?? TimeProvider.System;

        // Only SelectedRow changes are acted on here; other property changes of the list are
        // ignored by the handler.
        Publishers.PropertyChanged += OnPublishersPropertyChanged;

        // Without this call, commands would stay disabled and fields empty until the first
        // selection change.
        SeedFromSelection();
    }

    /// <summary>View-local state: brother/family/group lists, filter, selection.</summary>
    public PublisherListViewModel Publishers { get; }

    [ObservableProperty]
    public partial string StatusText { get; set; } = "Dane personalne";

    // The detail/editor block enables from here.
    public bool HasSelection => Publishers.SelectedRow is not null;

    /// <summary>
    /// The setter raises HasSelection only when the name actually changes. SeedFromSelection
    /// therefore also raises HasSelection itself, which covers a selection switch between two rows
    /// that share a display name.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelection))]
    public partial string DisplayName { get; private set; } = "";

    [ObservableProperty]
    public partial string GroupLabel { get; private set; } = "";

    // ---- Documents section ----

    /// <summary>The document count link's number, per the publisher's folder(s).</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DocumentsLabel))]
    public partial int DocumentCount { get; private set; }

    /// <summary>The link's visible text.</summary>
    public string DocumentsLabel => string.Format(Strings.DocumentsCountLinkFormat, DocumentCount);

    /// <summary>Recount for the displayed publisher — also for the shell's periodic revalidation.</summary>
    public void RefreshDocumentCount()
    {
        // With nothing selected the count is 0 without asking the document service; otherwise the
        // count is looked up by the publisher's key.
        PublisherListRow? row = Publishers.SelectedRow;
        DocumentCount = row is not null ? _documentService.CountForPublisherKey(row.Publisher.Key) : 0;
    }

    // ---- S-21 section ----

    [ObservableProperty]
    public partial bool IsS21Editing { get; private set; }

    /// <summary>
    /// Read-mode values have private setters. They are written only by SeedFromSelection and
    /// ResetS21ReadState, never straight from the drafts.
    /// </summary>
    [ObservableProperty]
    public partial string? PersonName { get; private set; }

    /// <summary>
    /// Stored as text, not as a date; AgeText recomputes from it whenever it changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AgeText))]
    public partial string? DateOfBirth { get; private set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(BaptizedYearsText))]
    public partial string? DateOfBaptism { get; private set; }

    // Set alongside the saved dates: the label of the years-baptized field
    // (S-21-91 says "Years as brother"/"Years as sister") follows it.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(BaptizedYearsLabel))]
    public partial Gender? PublisherGender { get; private set; }
    /// <summary>
    /// Both texts are derived on each read, so they follow the clock only when a notification
    /// prompts the binding to read again.
    /// </summary>
    public string? AgeText => YearsUntilToday(DateOfBirth);
    public string? BaptizedYearsText => YearsUntilToday(DateOfBaptism);

    /// <summary>
    /// The discard arm covers a null gender as well as any enum value besides Male and Female.
    /// </summary>
    public string BaptizedYearsLabel => PublisherGender switch
    {
        Gender.Male => Strings.FieldBaptizedYearsMale,
        Gender.Female => Strings.FieldBaptizedYearsFemale,
        _ => Strings.FieldBaptizedYearsUnknownGender,
    };

    /// <summary>Completed whole years from a stored date to today, or null when unparseable.</summary>
    private string? YearsUntilToday(string? storedDate) =>
        ElapsedYears.Since(storedDate, DateOnly.FromDateTime(_timeProvider.GetLocalNow().DateTime))
            ?.ToString("0.0", CultureInfo.CurrentCulture);

    /// <summary>
    /// The displayed appointments are the combined value; the editor splits it into office and
    /// pioneer parts.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasAppointments))]
    public partial AppointmentType Appointments { get; private set; }

    [ObservableProperty]
    public partial HopeDesignation? Hope { get; private set; }

    /// <summary>
    /// True for any value other than None, so one office or pioneer appointment is enough.
    /// </summary>
    public bool HasAppointments => Appointments != AppointmentType.None;

    // Draft values of the S-21 edit fields.
    [ObservableProperty]
    public partial string? PersonNameDraft { get; set; }

    [ObservableProperty]
    public partial string? DateOfBirthDraft { get; set; }

    [ObservableProperty]
    public partial string? DateOfBaptismDraft { get; set; }

    /// <summary>
    /// OfficeDraft and PioneerDraft are the two halves of the stored Appointments value, split by
    /// AppointmentSelection on begin and joined again with Combine on save.
    /// </summary>
    [ObservableProperty]
    public partial OfficeAppointment OfficeDraft { get; set; }

    [ObservableProperty]
    public partial PioneerAppointment PioneerDraft { get; set; }

    /// <summary>
    /// Saved exactly as picked; unlike the text drafts it is not trimmed.
    /// </summary>
    [ObservableProperty]
    public partial HopeDesignation? HopeDraft { get; set; }

    /// <summary>
    /// Disabled with no selection. Even when enabled, it does nothing if the document service finds
    /// no target for the publisher's key.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void OpenDocuments()
    {
        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            return;
        }

        // The key goes in, and the navigator gets the target's own id and display name rather than
        // the publisher's.
        LinkTarget? target = _documentService.FindPublisherTarget(row.Publisher.Key);
        if (target is null)
        {
            return;
        }

        _documentsNavigator.OpenForPublisher(target.Id, target.DisplayName);
    }

    /// <summary>
    /// Each begin overwrites all six drafts from the row's stored details. Leftover drafts from a
    /// cancelled edit are therefore never carried into a new one.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void BeginS21Edit()
    {
        if (Publishers.SelectedRow is null)
        {
            return;
        }

        // Drafts come from the record on the row, not from the read-mode properties, though both
        // are filled from the same details.
        PublisherDetails details = Publishers.SelectedRow.Publisher.Details;
        PersonNameDraft = details.PersonName;
        DateOfBirthDraft = details.DateOfBirth;
        DateOfBaptismDraft = details.DateOfBaptism;
        // For example, a stored value holding both an office and a pioneer appointment opens with
        // each part preselected in its own picker.
        OfficeDraft = AppointmentSelection.OfficeOf(details.Appointments);
        PioneerDraft = AppointmentSelection.PioneerOf(details.Appointments);
        HopeDraft = details.Hope;

        IsS21Editing = true;
    }

    /// <summary>
    /// Only leaves edit mode; the drafts stay as typed until the next begin replaces them.
    /// </summary>
    [RelayCommand]
    private void CancelS21Edit() => IsS21Editing = false;

    // ---- Contact section ----

    [ObservableProperty]
    public partial bool IsContactEditing { get; private set; }

    [ObservableProperty]
    public partial string Address { get; private set; } = "";

    /// <summary>
    /// Holds the normalized forms built in SeedFromSelection, not the raw stored strings.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPhones))]
    public partial ImmutableArray<string> Phones { get; private set; } = ImmutableArray<string>.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasEmails))]
    public partial ImmutableArray<string> Emails { get; private set; } = ImmutableArray<string>.Empty;

    /// <summary>
    /// Drive whether the phone and e-mail lists are shown; both follow the array length.
    /// </summary>
    public bool HasPhones => Phones.Length > 0;
    public bool HasEmails => Emails.Length > 0;

    // Draft collections of the contact editor.
    [ObservableProperty]
    public partial string AddressDraft { get; set; } = "";

    /// <summary>
    /// The collections are never replaced, so bindings stay attached; ReplaceItems refills them in
    /// place.
    /// </summary>
    public ObservableCollection<EditableTextItem> PhoneDrafts { get; } = new();

    public ObservableCollection<EditableTextItem> EmailDrafts { get; } = new();

    /// <summary>
    /// Drafts are seeded from the displayed values, whose phones are already normalized. A save
    /// then writes those normalized forms back even if the user touched nothing.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void BeginContactEdit()
    {
        AddressDraft = Address;
        ReplaceItems(PhoneDrafts, Phones);
        ReplaceItems(EmailDrafts, Emails);

        IsContactEditing = true;
    }

    [RelayCommand]
    private void CancelContactEdit() => IsContactEditing = false;

    /// <summary>
    /// Reads the stored record first and uses with, so only Address, Phones and Emails change; the
    /// emergency contacts and any other fields keep their stored values.
    /// </summary>
    [RelayCommand]
    private void SaveContact()
    {
        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            return;
        }

        ContactInfo current = _contactStore.Get(row.Publisher);
        // A phone row is dropped when its normalized form is empty, so blank rows added with
        // AddPhone vanish. E-mail rows are written as typed, with no trimming or filtering.
        var edited = current with
        {
            Address = AddressDraft,
            Phones = PhoneDrafts
                .Select(p => PhoneNumberFormatting.Normalize(p.Value)) // FEATURES.md phone normalisation
                .Where(v => v.Length > 0)
                .ToArray()
                .ToImmutableArray(),
            Emails = EmailDrafts.Select(e => e.Value).ToArray().ToImmutableArray(),
        };

        // On failure the display keeps its old values and the editor stays open with the drafts,
        // so the user can retry.
        if (!TrySaveContactInfo(row.Publisher, edited))
        {
            return;
        }

        // The display takes the values just written instead of rereading the store.
        Address = edited.Address;
        Phones = edited.Phones;
        Emails = edited.Emails;
        IsContactEditing = false;
    }

    /// <summary>
    /// Saves the contact info record: a failed write surfaces as the error
    /// status line, never as an application fault.
    /// </summary>
    private bool TrySaveContactInfo(Publisher publisher, ContactInfo info)
    {
        // Catches every exception type. The message is placed into the localized error format, and
        // the caller learns the outcome only from the return value.
        try
        {
            _contactStore.Save(publisher, info);
            return true;
        }
        catch (Exception ex)
        {
            _statusReporter.Report(
                StatusSeverity.Error,
                string.Format(Strings.SaveContactErrorFormat, ex.Message));
            return false;
        }
    }

    /// <summary>
    /// Adds an empty row; if still blank at save time it is filtered out as described in
    /// SaveContact.
    /// </summary>
    [RelayCommand]
    private void AddPhone() => PhoneDrafts.Add(new EditableTextItem(""));

    /// <summary>
    /// A null command parameter is ignored instead of throwing.
    /// </summary>
    [RelayCommand]
    private void RemovePhone(EditableTextItem? item)
    {
        if (item is not null)
        {
            PhoneDrafts.Remove(item);
        }
    }

    [RelayCommand]
    private void AddEmail() => EmailDrafts.Add(new EditableTextItem(""));

    [RelayCommand]
    private void RemoveEmail(EditableTextItem? item)
    {
        if (item is not null)
        {
            EmailDrafts.Remove(item);
        }
    }

    // ---- Emergency contacts ----

    [ObservableProperty]
    public partial bool IsSosEditing { get; private set; }

    /// <summary>
    /// The phones in this array are normalized for display in SeedFromSelection.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasEmergencyContacts))]
    public partial ImmutableArray<EmergencyContact> EmergencyContacts { get; private set; } =
        ImmutableArray<EmergencyContact>.Empty;

    public bool HasEmergencyContacts => EmergencyContacts.Length > 0;

    /// <summary>Name + phone draft of the emergency block.</summary>
    public ObservableCollection<EditableEmergencyContact> EmergencyDrafts { get; } = new();

    /// <summary>
    /// Rebuilds the drafts from the displayed contacts, one editable copy per entry, so edits never
    /// touch the shown array until a save succeeds.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void BeginSosEdit()
    {
        EmergencyDrafts.Clear();
        foreach (EmergencyContact c in EmergencyContacts)
        {
            EmergencyDrafts.Add(new EditableEmergencyContact(c.Name, c.Phone));
        }

        IsSosEditing = true;
    }

    [RelayCommand]
    private void CancelSosEdit() => IsSosEditing = false;

    /// <summary>
    /// The same read-modify-write pattern as SaveContact, with only EmergencyContacts replaced.
    /// Address, phones and e-mails are written back as currently stored.
    /// </summary>
    [RelayCommand]
    private void SaveSos()
    {
        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            return;
        }

        ContactInfo current = _contactStore.Get(row.Publisher);
        var edited = current with
        {
            EmergencyContacts = EmergencyDrafts.Select(e => e.ToDomain()).ToArray().ToImmutableArray(),
        };

        if (!TrySaveContactInfo(row.Publisher, edited))
        {
            return;
        }

        // As with contacts, the display is updated only after the store accepted the record.
        EmergencyContacts = edited.EmergencyContacts;
        IsSosEditing = false;
    }

    /// <summary>
    /// Starts a row with empty name and phone.
    /// </summary>
    [RelayCommand]
    private void AddEmergency() => EmergencyDrafts.Add(new EditableEmergencyContact("", ""));

    /// <summary>
    /// A null parameter is ignored.
    /// </summary>
    [RelayCommand]
    private void RemoveEmergency(EditableEmergencyContact? item)
    {
        if (item is not null)
        {
            EmergencyDrafts.Remove(item);
        }
    }

    // ---- Selection workflow (move to another group/congregation; soft delete/restore) ----

    /// <summary>The selected row's removal has been recorded — enables Delete permanently.</summary>
    public bool IsSelectedDeleted => Publishers.SelectedRow?.Publisher.IsDeleted == true;

    /// <summary>The selected row is removed but still holds a card for its active year, so its removal month can be changed.</summary>
    public bool CanChangeRemovalMonth =>
        Publishers.SelectedRow?.Publisher is { IsDeleted: true, IsPersonDeleted: false, IsInactive: false, HasActiveYearCard: true };

    /// <summary>
    /// Flow: ask through the removal dialog, record the removal off the UI thread, reread the list,
    /// report, then optionally log the person in the outsiders file. A cancelled dialog or a failed
    /// removal ends the flow before anything is reported as done.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task SoftDeleteAsync()
    {
        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            return;
        }

        Publisher publisher = row.Publisher;
        // Every step of the flow uses the publisher's active service year, including the preview,
        // the removal and the outsiders entry.
        int year = publisher.ActiveServiceYear;
        // An inactive publisher is removed as a whole person, so no removal month is asked for.
        bool scopedToYear = !publisher.IsInactive && publisher.HasActiveYearCard;

        // Tentatively anchor the preview to the same default the dialog seeds.
        DateOnly today = DateOnly.FromDateTime(_timeProvider.GetLocalNow().DateTime);
        // Computed on every run but passed to the dialog only for a year-scoped removal.
        int? defaultMonth = DefaultRemovalMonth(year, today);

        // The preview delegate lets the dialog ask the removal service what each candidate month
        // would mean before anything is written. A null result means the dialog was cancelled.
        RemovalDialogResult? result = await _dialogService.ShowRemovalDialogAsync(new RemovalDialogContext(
            publisher.DisplayName,
            year,
            HasMonth: scopedToYear,
            IsEdit: false,
            InitialMonth: scopedToYear ? defaultMonth : null,
            CanAddToOutsiders: true,
            today,
            m => _removalService.Preview(publisher.Key, year, m)));
        if (result is null)
        {
            return;
        }

        try
        {
            // For a whole-person removal the month passed is null, even if the dialog returned
            // one.
            await Task.Run(() => _removalService.Remove(
                publisher.Key,
                year,
                scopedToYear ? result.RemovalMonth : null));
        }
        catch (Exception e)
        {
            // Nothing was recorded, so no refresh is needed.
            _statusReporter.Report(StatusSeverity.Error, e.Message);
            return;
        }

        // Reread the list and the selection before reporting, so the deleted banner and the
        // command states reflect the recorded removal.
        await Publishers.RefreshPreservingSelectionAsync();
        // Without this reseed the deleted banner and the Restore and Delete permanently commands
        // would still reflect the pre-removal row.
        SeedFromSelection();
        string tail;
        // A null month gives the "not counted" tail; otherwise the month label for the active year
        // is lowercased and formatted into the tail.
        if (result.RemovalMonth is not { } removalMonth)
        {
            tail = Strings.SoftDeleteReportingNotCounted;
        }
        else
        {
            // The label is lowercased to sit inside the status sentence.
            string endMonthName = PioneerPeriodFormatting
                .MonthYearLabel(removalMonth, year)
                .ToLower(CultureInfo.CurrentCulture);
            tail = string.Format(Strings.SoftDeleteReportingUntilThisMonthFormat, endMonthName);
        }

        // The third format argument is filled with an empty string.
        _statusReporter.Report(
            StatusSeverity.Information,
            string.Format(Strings.SoftDeleteStatusFormat, publisher.DisplayName, tail, string.Empty));

        // The dialog's outsiders option logs the person as a former publisher in this year's
        // outsiders file. Either outcome leaves the removal recorded.
        if (result.OutsiderRemovalDate is { } leftDate)
        {
            // The full person name is preferred; the display name is used only when no person name
            // is stored.
            string fullName = publisher.PersonName ?? publisher.DisplayName;
            // The boolean result is ignored; an empty error string decides between the success
            // message and the error text.
            TryAddToOutsiders(fullName, year, leftDate, out string error);
            _statusReporter.Report(
                StatusSeverity.Information,
                string.IsNullOrEmpty(error)
                    ? string.Format(Strings.AddedToOutsidersStatusFormat, fullName, year)
                    : error);
        }
    }

    /// <summary>
    /// Changes the removal month of the selected publisher removed in its active year.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanChangeRemovalMonth))]
    private async Task ChangeRemovalMonthAsync()
    {
        // The pattern both checks the selection and captures the publisher, so later steps keep
        // using this record after the list refresh.
        if (Publishers.SelectedRow?.Publisher is not { } publisher)
        {
            return;
        }

        int year = publisher.ActiveServiceYear;
        // The dialog opens on the stored removal month. IsEdit is set and the outsiders option is
        // off, since the person was already removed.
        RemovalDialogResult? result = await _dialogService.ShowRemovalDialogAsync(new RemovalDialogContext(
            publisher.DisplayName,
            year,
            HasMonth: true,
            IsEdit: true,
            InitialMonth: publisher.Details.RemovalMonth,
            CanAddToOutsiders: false,
            DateOnly.FromDateTime(_timeProvider.GetLocalNow().DateTime),
            m => _removalService.Preview(publisher.Key, year, m)));
        if (result is null)
        {
            return;
        }

        try
        {
            // Only the month changes; the removal itself stays recorded.
            await Task.Run(() => _removalService.SetRemovalMonth(publisher.Key, year, result.RemovalMonth));
        }
        catch (Exception e)
        {
            _statusReporter.Report(StatusSeverity.Error, e.Message);
            return;
        }

        // Refresh and reseed so the banner shows the new month.
        await Publishers.RefreshPreservingSelectionAsync();
        SeedFromSelection();
    }

    /// <summary>
    /// The move flow: after the dialog has confirmed it, the whole relocation
    /// is committed through the transfer service.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task TransferAsync()
    {
        // Flow: the transfer dialog gathers a date, the last service month and further details,
        // with a live preview; then one Transfer call commits them off the UI thread.
        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            return;
        }

        Publisher publisher = row.Publisher;

        DateOnly today = DateOnly.FromDateTime(_timeProvider.GetLocalNow().DateTime);

        // The preview delegate receives the date and last month chosen in the dialog; the final
        // context argument is passed as null.
        TransferDialogResult? result = await _dialogService.ShowTransferDialogAsync(new TransferDialogContext(
            publisher.DisplayName,
            today,
            (date, lastMonth) => _transferService.Preview(publisher.Key, date, lastMonth),
            null));
        if (result is null)
        {
            return;
        }

        try
        {
            // The whole request is built from the dialog result and the captured key.
            await Task.Run(() => _transferService.Transfer(new TransferRequest(
                publisher.Key,
                result.TransferDate,
                result.LastServiceMonth,
                result.Details)));
        }
        catch (Exception e)
        {
            _statusReporter.Report(StatusSeverity.Error, e.Message);
            return;
        }

        await Publishers.RefreshPreservingSelectionAsync();
        SeedFromSelection();
        // The status names the last service month using that month's own ordinal and service year,
        // lowercased to sit inside the sentence.
        _statusReporter.Report(
            StatusSeverity.Information,
            string.Format(
                Strings.TransferredStatusFormat,
                publisher.DisplayName,
                PioneerPeriodFormatting.MonthYearLabel(result.LastServiceMonth.Ordinal, result.LastServiceMonth.ServiceYear).ToLower(CultureInfo.CurrentCulture)));
    }

    /// <summary>
    /// Asks no confirmation and is enabled by any selection, not only by a deleted one.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task RestoreAsync()
    {
        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            return;
        }

        string key = row.Publisher.Key;
        try
        {
            // Runs on a worker thread; any exception becomes the error status.
            await Task.Run(() => _repository.Restore(key));
        }
        catch (Exception e)
        {
            _statusReporter.Report(StatusSeverity.Error, e.Message);
            return;
        }

        // The row captured before the refresh still supplies the name for the status message.
        await Publishers.RefreshPreservingSelectionAsync();

        SeedFromSelection();
        _statusReporter.Report(
            StatusSeverity.Information,
            string.Format(Strings.RestoredStatusFormat, row.Publisher.DisplayName));
    }

    /// <summary>
    /// Enabled only when the selected publisher's removal is recorded. SeedFromSelection
    /// re-evaluates it because the generated command does not observe the selection itself.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsSelectedDeleted))]
    private async Task HardDeleteAsync()
    {
        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            return;
        }

        // Captured before the dialog, so the key and name used afterwards match what the user
        // confirmed.
        Publisher publisher = row.Publisher;
        // Permanent: the user types the publisher's name to confirm.
        if (!await _dialogService.ShowTypeToConfirmDeleteAsync(
                Strings.HardDeletePublisher,
                string.Format(Strings.TransferredDeleteConfirmText, publisher.DisplayName),
                publisher.DisplayName))
        {
            return;
        }

        try
        {
            // A declined confirmation has already returned above, so the delete runs only after it
            // was confirmed.
            await Task.Run(() => _repository.HardDelete(publisher.Key));
        }
        catch (Exception e)
        {
            _statusReporter.Report(StatusSeverity.Error, e.Message);
            return;
        }

        await Publishers.RefreshPreservingSelectionAsync();

        SeedFromSelection();
        _statusReporter.Report(
            StatusSeverity.Information,
            string.Format(Strings.DeletedStatusFormat, publisher.DisplayName));
    }

    /// <summary>
    /// Writes the drafted S-21 updates through the repository and reflects the
    /// new values in the list, so it sorts and filters by the changed values.
    /// </summary>
    [RelayCommand]
    private async Task SaveS21Async()
    {
        // Builds one PersonalInfoEditData from the drafts and the stored record. The save runs off
        // the UI thread, and the list is reloaded under the key the save returned.
        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            return;
        }

        // Blank-draft handling is left to Normalized. Gender and the annual remark are kept as
        // stored, so they are not set from this form.
        Publisher current = row.Publisher;
        // Text drafts are trimmed by Normalized, so null becomes "". Gender and the total remarks
        // are copied from the stored record, and the appointments are rebuilt from the two
        // pickers.
        var data = new PersonalInfoEditData(
            ServiceYear: current.ActiveServiceYear,
            PersonName: Normalized(PersonNameDraft),
            DateOfBirth: Normalized(DateOfBirthDraft),
            DateOfBaptism: Normalized(DateOfBaptismDraft),
            Gender: current.Gender,
            Hope: HopeDraft,
            Appointments: AppointmentSelection.Combine(OfficeDraft, PioneerDraft),
            TotalRemarks: current.Details.TotalRemarks);

        // Captured before the save, because the key the repository returns may differ from it.
        string publisherKey = current.Key;
        string newKey;
        try
        {
            // The key follows the name and dates, so the save returns the key to use from now on.
            newKey = await Task.Run(() => _repository.SavePersonalInfo(publisherKey, data));
        }
        catch (Exception e)
        {
            _statusReporter.Report(StatusSeverity.Error, e.Message);
            return;
        }

        // Edit mode is left only after a successful save; on failure the drafts stay open for
        // another try.
        IsS21Editing = false;
        // Reload the list so it sorts and filters by the changed values, then keep the edited
        // publisher selected under its new key.
        await Publishers.RefreshPreservingSelectionAsync();
        // Selects the row under the returned key, which can differ after a name or date change.
        // The following SeedFromSelection covers the case where the selection did not change and
        // so raised no event.
        Publishers.TrySelectByKey(newKey);
        SeedFromSelection();

        _statusReporter.Report(StatusSeverity.Information, Strings.S21SaveStatus);
    }

    /// <summary>
    /// Any change of SelectedRow closes all three editors before reseeding, so drafts from one
    /// publisher can never be saved onto another.
    /// </summary>
    private void OnPublishersPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(PublisherListViewModel.SelectedRow))
        {
            // A different record returns the sections to read mode.
            IsS21Editing = false;
            IsContactEditing = false;
            IsSosEditing = false;
            SeedFromSelection();
        }
    }

    /// <summary>
    /// Central refresh. The derived properties read Publishers.SelectedRow, which the generated
    /// code does not track, so they are raised by hand, and every command's CanExecute is
    /// re-queried. Then all read-mode values are rebuilt from the selected row, or cleared when
    /// there is none.
    /// </summary>
    private void SeedFromSelection()
    {
        // These notifications are raised even when nothing is selected, so the view disables its
        // sections.
        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(IsSelectedDeleted));
        OnPropertyChanged(nameof(CanChangeRemovalMonth));
        OnPropertyChanged(nameof(DeletedBannerMessage));
        // Generated commands do not observe the properties named in their CanExecute, so each one
        // is told to re-query.
        ChangeRemovalMonthCommand.NotifyCanExecuteChanged();
        BeginS21EditCommand.NotifyCanExecuteChanged();
        BeginContactEditCommand.NotifyCanExecuteChanged();
        BeginSosEditCommand.NotifyCanExecuteChanged();
        SoftDeleteCommand.NotifyCanExecuteChanged();
        TransferCommand.NotifyCanExecuteChanged();
        RestoreCommand.NotifyCanExecuteChanged();
        HardDeleteCommand.NotifyCanExecuteChanged();
        OpenDocumentsCommand.NotifyCanExecuteChanged();

        // The document count is refreshed before the row check, so with no selection it drops to
        // 0.
        RefreshDocumentCount();

        PublisherListRow? row = Publishers.SelectedRow;
        if (row is null)
        {
            DisplayName = "";
            GroupLabel = "";
            // Both read-state resets run so nothing from the previous row stays visible.
            ResetS21ReadState();
            ResetContactReadState();
            return;
        }

        Publisher publisher = row.Publisher;
        PublisherDetails details = publisher.Details;

        DisplayName = publisher.DisplayName;
        GroupLabel = publisher.GroupDisplayName;

        // Copied from details, which also holds the values the editor starts from.
        PersonName = details.PersonName;
        DateOfBirth = details.DateOfBirth;
        DateOfBaptism = details.DateOfBaptism;
        PublisherGender = details.Gender;
        Appointments = details.Appointments;
        Hope = details.Hope;

        // The contact record is read from the store on every seed rather than cached between
        // selections.
        ContactInfo contacts = _contactStore.Get(publisher);
        Address = contacts.Address;
        // Stored phones are normalized only for display here; the store keeps the raw forms until
        // the next contact save.
        Phones = contacts.Phones
            .Select(PhoneNumberFormatting.Normalize) // FEATURES.md phone normalisation; display-only until stored
            .ToArray()
            .ToImmutableArray();
        Emails = contacts.Emails;
        // Each emergency phone is normalized with a with copy, leaving the contact names
        // untouched.
        EmergencyContacts = contacts.EmergencyContacts
            .Select(c => c with { Phone = PhoneNumberFormatting.Normalize(c.Phone) })
            .ToArray()
            .ToImmutableArray();
    }

    /// <summary>The deleted banner's text for whatever is currently selected;
    /// refreshed on selection change so it never lags one row behind.</summary>
    public string DeletedBannerMessage
    {
        // Computed on each read and raised from SeedFromSelection, so it follows the current row.
        get
        {
            // Removals that cannot change their month, such as whole-person removals, inactive
            // publishers or no active-year card, show only the base banner text.
            if (!CanChangeRemovalMonth || Publishers.SelectedRow is not { } row)
            {
                return Strings.PublisherDeletedBannerSub;
            }

            // The period text is built for the publisher's active service year.
            int year = row.Publisher.ActiveServiceYear;
            string period;
            // A stored month gives "counted until" with that month's lowercased label; no month
            // gives "not counted" for the year.
            if (row.Publisher.Details.RemovalMonth is { } monthIndex)
            {
                string endMonthName = PioneerPeriodFormatting
                    .MonthYearLabel(monthIndex, year)
                    .ToLower(CultureInfo.CurrentCulture);
                period = string.Format(Strings.RemovalCountedUntilFormat, endMonthName);
            }
            else
            {
                period = string.Format(CultureInfo.InvariantCulture, Strings.RemovalNotCountedFormat, year);
            }
            return Strings.PublisherDeletedBannerSub + " " + period;
        }
    }

    /// <summary>
    /// Picks the month the removal dialog starts on, from today's position in the service calendar.
    /// Traced through the code: if today falls in a later service year the result is 11. If today
    /// falls in an earlier year, or on ordinal 0, the result is null. Otherwise it is the previous
    /// ordinal, so ordinal 4 yields 3.
    /// </summary>
    private static int? DefaultRemovalMonth(int serviceYear, DateOnly today)
    {
        ServiceMonthPosition position = ServiceMonthPosition.Of(today);
        if (position.ServiceYear > serviceYear)
        {
            return 11;
        }

        if (position.ServiceYear < serviceYear || position.Ordinal == 0)
        {
            return null;
        }

        return position.Ordinal - 1;
    }

    /// <summary>
    /// Reads the year's existing outsiders first, so the new entry shares the deadlines already
    /// computed for periods 1 and 2. Any exception becomes the out message and a false result.
    /// </summary>
    private bool TryAddToOutsiders(string fullName, int year, DateOnly removalDate, out string error)
    {
        try
        {
            IReadOnlyList<Outsiders.Domain.OutsiderRow> existing = _outsiderService.List(year);
            _outsiderService.AddPerson(year, new Outsiders.Domain.NewOutsider(
                FullName: fullName,
                RemovalDate: removalDate,
                Notes: null,
                ContactInfo: null,
                ResponsibleElderPublisherId: null,
                Period1Deadline: Outsiders.Domain.ContactWindow.SharedDeadline(existing, year, 1),
                Period2Deadline: Outsiders.Domain.ContactWindow.SharedDeadline(existing, year, 2)));
            // An empty error string is what SoftDeleteAsync reads as success.
            error = string.Empty;
            return true;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
    }

    /// <summary>A blank draft is stored as an empty value; other text loses its outer spaces.</summary>
    private static string Normalized(string? draft) => draft?.Trim() ?? "";

    /// <summary>
    /// Read values go back to their no-selection defaults: nulls, and AppointmentType.None, which
    /// makes HasAppointments false.
    /// </summary>
    private void ResetS21ReadState()
    {
        PersonName = null;
        DateOfBirth = null;
        DateOfBaptism = null;
        PublisherGender = null;
        Appointments = AppointmentType.None;
        Hope = null;
    }

    /// <summary>
    /// Empty arrays rather than default ones, so the Length checks behind HasPhones and the other
    /// flags stay valid.
    /// </summary>
    private void ResetContactReadState()
    {
        Address = "";
        Phones = ImmutableArray<string>.Empty;
        Emails = ImmutableArray<string>.Empty;
        EmergencyContacts = ImmutableArray<EmergencyContact>.Empty;
    }

    /// <summary>
    /// Clears and refills the target, keeping the same collection instance so bound lists stay
    /// attached.
    /// </summary>
    private static void ReplaceItems(ObservableCollection<EditableTextItem> target, ImmutableArray<string> source)
    {
        target.Clear();
        foreach (string item in source)
        {
            target.Add(new EditableTextItem(item));
        }
    }
}
