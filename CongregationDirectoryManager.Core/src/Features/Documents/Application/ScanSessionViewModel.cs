using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Scanning;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// MVVM view model for the scan session: building a series of pages of one document.
/// It lives entirely in the Core and knows no UI framework, so that the UI is only
/// the presentation and command of this session, not its logic.
///
/// It drives the scanner itself (<see cref="ScanPageCommand"/>), keeps the acquired
/// pages in memory until <see cref="FinishCommand"/> merges them into a single
/// PDF through <see cref="ScannedPagesPdfAssembler"/>. <see cref="Cancel"/> cancels
/// the session and <see cref="Completed"/> notifies the shell that the PDF is
/// ready.
/// </summary>
public sealed partial class ScanSessionViewModel : ObservableObject
{
    private readonly IScannerService _scanner;
    private readonly ScannedPagesPdfAssembler _assembler;
    private readonly IStatusReporter _statusReporter;
    private readonly TimeProvider _timeProvider;

    private const string ScanTempFolderName = "cdm-scans";

    public ScanSessionViewModel(
        IScannerService scanner,
        ScannedPagesPdfAssembler assembler,
        IStatusReporter statusReporter,
        TimeProvider? timeProvider = null)
    {
        _scanner = scanner ?? throw new ArgumentNullException(nameof(scanner));
        _assembler = assembler ?? throw new ArgumentNullException(nameof(assembler));
        _statusReporter = statusReporter ?? throw new ArgumentNullException(nameof(statusReporter));
        _timeProvider = timeProvider ?? TimeProvider.System;
        // Every label and Can* value below derives from Pages.Count, so each add, remove or clear
        // has to go through this collection to refresh them.
        Pages.CollectionChanged += OnPagesChanged;
    }

    /// <summary>The pages acquired so far, in order.</summary>
    public ObservableCollection<ScannedPageViewModel> Pages { get; } = [];

    /// <summary>"Scanned: 3 pages" — summary of the pages acquired so far.</summary>
    public string StatusText =>
        Pages.Count == 0
            ? Strings.DocumentScanNoPages
            : string.Format(Strings.DocumentScanScannedFormat, Pages.Count, PageWord(Pages.Count));

    /// <summary>"Scan (next)" once there is at least one page — "Scan" for the first.</summary>
    public string ScanButtonText =>
        Pages.Count == 0 ? Strings.DocumentScanButtonFirst : Strings.DocumentScanButtonNext;

    /// <summary>"Merge and finish (3)" — the label of the finish button with the page count.</summary>
    public string FinishButtonText =>
        string.Format(Strings.DocumentScanFinishFormat, Pages.Count);

    public bool CanFinish => Pages.Count > 0 && !IsScanning;
    public bool CanRemoveLast => Pages.Count > 0 && !IsScanning;

    /// <summary>True while the session is idle (not scanning).</summary>
    public bool IsIdle => !IsScanning;

    public bool HasError => !string.IsNullOrEmpty(ErrorText);

    private bool CanScan => !IsScanning;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ScanPageCommand), nameof(RemoveLastCommand), nameof(FinishCommand), nameof(CancelCommand))]
    [NotifyPropertyChangedFor(nameof(IsIdle), nameof(CanFinish), nameof(CanRemoveLast))]
    private bool _isScanning;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    private string? _errorText;

    /// <summary>Acquires one page from the scanner and appends it; a scanner error is shown and reported.</summary>
    [RelayCommand(CanExecute = nameof(CanScan))]
    private async Task ScanPageAsync()
    {
        ErrorText = null;
        IsScanning = true;
        try
        {
            var path = await _scanner.ScanPageAsync(CancellationToken.None);
            // A null path is a scan the user cancelled in the device dialog: nothing is added.
            if (path is not null)
            {
                Pages.Add(new ScannedPageViewModel(path, Pages.Count + 1));
            }
        }
        catch (ScannerUnavailableException ex)
        {
            ErrorText = ex.Message;
            _statusReporter.Report(StatusSeverity.Error, ex.Message);
        }
        finally
        {
            IsScanning = false;
        }
    }

    /// <summary>Merges the pages into one PDF, drops the page files and hands the PDF to <see cref="Completed"/>.</summary>
    [RelayCommand(CanExecute = nameof(CanFinish))]
    private async Task FinishAsync()
    {
        var output = BuildOutputPath();
        IsScanning = true;
        try
        {
            await _assembler.AssembleAsync(Pages.Select(p => p.Path).ToList(), output, CancellationToken.None);
        }
        catch (Exception ex) when (ex is IOException or InvalidOperationException)
        {
            ErrorText = ex.Message;
            return;
        }
        finally
        {
            IsScanning = false;
        }

        DeletePages();
        Completed?.Invoke(output);
    }

    [RelayCommand(CanExecute = nameof(CanRemoveLast))]
    private void RemoveLast()
    {
        // The generated command does not check CanExecute when Execute is called directly, so this
        // guard keeps Pages[^1] from throwing on an empty list.
        if (Pages.Count == 0) return;

        // Keep the page before removing it so that its file can still be deleted once it has left
        // the collection.
        var last = Pages[^1];
        Pages.RemoveAt(Pages.Count - 1);
        TryDeleteFile(last.Path);
    }

    [RelayCommand(CanExecute = nameof(CanCancel))]
    private void Cancel()
    {
        DeletePages();
    }

    private bool CanCancel => !IsScanning;

    /// <summary>Notifies the shell that the scan is complete: the path of the assembled PDF.</summary>
    public event Action<string>? Completed;

    /// <summary>
    /// Clears the session's state so that it can be reused for a new dialog:
    /// deletes the temporary files of the pages acquired but not merged, clears
    /// the collection and the error indication.
    /// </summary>
    public void Reset()
    {
        DeletePages();
        // Forcing IsScanning off re-enables all four commands for the next dialog, even if the
        // previous one ended mid-scan.
        ErrorText = null;
        IsScanning = false;
    }

    private void OnPagesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged(nameof(StatusText));
        OnPropertyChanged(nameof(ScanButtonText));
        OnPropertyChanged(nameof(FinishButtonText));
        OnPropertyChanged(nameof(CanFinish));
        RemoveLastCommand.NotifyCanExecuteChanged();
        FinishCommand.NotifyCanExecuteChanged();
    }

    private void DeletePages()
    {
        // Files are deleted during the loop and the collection is cleared only afterwards, because
        // clearing inside the loop would change the collection being enumerated.
        foreach (var page in Pages)
        {
            TryDeleteFile(page.Path);
        }

        Pages.Clear();
    }

    /// <summary>Builds the output path for the merged PDF in the scan temporary folder, with a name that carries the time of the scan.</summary>
    private string BuildOutputPath()
    {
        var folder = Path.Combine(Path.GetTempPath(), ScanTempFolderName);
        Directory.CreateDirectory(folder);

        // The hyphen between hours and minutes keeps ':' out of the file name; for example, 14:05
        // becomes "14-05". The resolution is one minute, so outputs built within the same minute
        // get the same path.
        var dateTime = _timeProvider.GetLocalNow().ToString("yyyy-MM-dd HH-mm", CultureInfo.InvariantCulture);
        var fileName = string.Format(CultureInfo.InvariantCulture, Strings.DocumentScanFileNameFormat, dateTime);

        return Path.Combine(folder, fileName);
    }

    private static string PageWord(int count)
    {
        // Worked numbers: 1 is "one"; 2, 3, 4, 22 and 34 are "few"; 5, 11, 12, 14, 21 and 25 are
        // "many".
        if (count == 1) return Strings.DocumentScanPageWordOne;

        // "Few" form: last digit 2..4, except 12..14; the "many" form covers the rest.
        var mod10 = count % 10;
        var mod100 = count % 100;
        if (mod10 >= 2 && mod10 <= 4 && !(mod100 >= 12 && mod100 <= 14))
        {
            return Strings.DocumentScanPageWordFew;
        }

        return Strings.DocumentScanPageWordMany;
    }

    /// <summary>
    /// Best-effort deletion: a locked or read-only page file stays on disk rather than making
    /// remove, cancel or reset fail.
    /// </summary>
    private static void TryDeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }
}
