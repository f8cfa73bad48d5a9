namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// The dialogs, file pickers and shell actions the view models ask for. The Desk's
/// WindowDialogService shows them over the main window.
/// </summary>
public interface IDialogService
{
    Task<string?> PickFolderAsync(string title);

    void OpenFolder(string path);

    Task<string?> SaveFileAsync(string title, string suggestedFileName);

    Task<string?> SaveFileAsync(string title, string suggestedFileName, string extension, string filterName);

    Task<string?> OpenExcelFileAsync(string title);

    Task<IReadOnlyList<string>> OpenContactFilesAsync(string title);

    Task<IReadOnlyList<string>> OpenS21PdfFilesAsync(string title);

    Task<IReadOnlyList<string>> OpenMonthlyReportFilesAsync(string title);

    Task<string?> OpenBackupFileAsync(string title);

    Task<string?> ShowPasswordPromptAsync(string title, string message);

    Task ShowErrorAsync(string title, string message);

    Task<string?> ShowGroupPickerAsync(string title, string message, IReadOnlyList<string> groups);

    Task<IReadOnlyList<string>> ShowPublisherPickerAsync(string monthLabel, IReadOnlyList<PublisherPickerItem> candidates);

    Task<AddPublisherDialogResult?> ShowAddPublisherAsync(AddPublisherDialogContext context);

    Task<OutsiderDialogResult?> ShowOutsiderDialogAsync(OutsiderDialogContext context);

    Task<TransferDialogResult?> ShowTransferDialogAsync(TransferDialogContext context);

    Task<RemovalDialogResult?> ShowRemovalDialogAsync(RemovalDialogContext context);

    Task<TransferReturnDialogResult?> ShowTransferReturnDialogAsync(TransferReturnDialogContext context);

    Task<GroupListExportOptions?> ShowGroupListExportOptionsAsync(GroupListExportOptions initial, string congregationHeader);

    Task<IReadOnlyList<string>> OpenDocumentFilesAsync(string title);

    /// <summary>Runs the scan dialog over the session; the merged PDF's path, or null when cancelled.</summary>
    Task<string?> ShowScanDialogAsync(Features.Documents.Application.ScanSessionViewModel session);

    /// <summary>The add-documents sheet; one request per file to add, or null when cancelled.</summary>
    Task<IReadOnlyList<Features.Documents.Domain.NewDocument>?> ShowAddDocumentAsync(Features.Documents.Application.AddDocumentViewModel viewModel);

    void OpenFile(string path);

    void RevealFile(string path);

    Task<bool> ShowConfirmAsync(string title, string message);

    Task<bool> ShowDestructiveConfirmAsync(string title, string message, string confirmLabel, string cancelLabel);

    /// <summary>Asks for the year of a new service year; null when cancelled.</summary>
    Task<int?> ShowNewServiceYearAsync(bool isFirstYear, IReadOnlySet<int> existing);

    Task<bool> ShowTypeToConfirmDeleteAsync(string title, string message, string expectedConfirmText);

    Task<UpdatePromptChoice> ShowUpdatePromptAsync(string title, string message, bool offerSkip);

    /// <summary>Runs <paramref name="work"/> behind a progress dialog (percent) and returns its result.</summary>
    Task<T> ShowWithProgressAsync<T>(string title, Func<IProgress<int>, Task<T>> work);

    /// <summary>
    /// Runs <paramref name="work"/> behind the progress dialog, as the exit backup does; the plain progress
    /// dialog shows the title, a dialog of its own may show <paramref name="message"/> too.
    /// </summary>
    Task RunWithProgressAsync(string title, string message, Func<IProgress<int>, Task> work) =>
        ShowWithProgressAsync(title, async progress =>
        {
            await work(progress);
            return true;
        });
}
