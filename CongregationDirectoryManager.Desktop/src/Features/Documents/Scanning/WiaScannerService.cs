using System.Runtime.Versioning;
using System.Runtime.InteropServices;
using Avalonia.Threading;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Scanning;

/// <summary>
/// Windows-only <see cref="IScannerService"/> backed by Windows Image
/// Acquisition (WIA) via the automation-friendly "WIA.CommonDialog"
/// COM object, late-bound so the app has no build-time dependency on an
/// interop assembly.
///
/// On acquire the image is saved to %TEMP%\cdm-scans\scan-&lt;guid&gt;.png and the
/// path returned, so the standard import pipeline handles it with zero
/// special casing.
/// </summary>
[SupportedOSPlatform("windows")]
internal sealed class WiaScannerService : IScannerService
{
    private const string CommonDialogProgId = "WIA.CommonDialog";
    private const string TempFolderName = "cdm-scans";
    private const int ScannerDeviceType = 1;   // wiaDeviceTypeScanner
    private const int MaximizeQuality = 131072; // wiaBiasMaximizeQuality
    private const int TextIntent = 4;           // wiaIntentImageTypeText
    private const string WiaFormatPng = "{B96B3CAF-0728-11D3-9D7B-0000F81EF32E}";

    private bool? _available;

    /// <summary>
    /// The probe result is cached after the first read, so a scanner driver installed while the app
    /// runs is not seen until restart.
    /// </summary>
    public bool IsAvailable => _available ??= Type.GetTypeFromProgID(CommonDialogProgId) is not null;

    public async Task<string?> ScanPageAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // WIA's dialog is a COM object and must be shown on the UI thread; the call is marshalled
        // there and its exceptions surface to the awaiting caller.
        return await Dispatcher.UIThread.InvokeAsync(() => Acquire(cancellationToken));
    }

    // Runs on the UI thread so the native device-picker dialog is shown there.
    private static string? Acquire(CancellationToken cancellationToken)
    {
        // Checked again because the token may have been cancelled while the work waited in the
        // dispatcher queue.
        cancellationToken.ThrowIfCancellationRequested();

        var type = Type.GetTypeFromProgID(CommonDialogProgId)
            ?? throw new ScannerUnavailableException("Windows Image Acquisition (WIA) is not available on this machine.");

        try
        {
            dynamic dialog = Activator.CreateInstance(type)
                ?? throw new ScannerUnavailableException("Could not create the WIA common dialog.");

            // ShowAcquireImage pops the native Windows scanner picker and
            // (if the user doesn't cancel) starts the acquire. With
            // CancelError false, a dismissed dialog yields null rather
            // than a COMException.
            dynamic? image = dialog.ShowAcquireImage(
                ScannerDeviceType,
                TextIntent,
                MaximizeQuality,
                WiaFormatPng,
                false,
                true,
                false);

            if (image is null)
                return null; // user cancelled the device picker

            // A fresh GUID name per scan means repeated scans never overwrite each other, and
            // nothing here deletes old files.
            var tempPath = CreateTempPngPath();
            image.SaveFile(tempPath);
            return tempPath;
        }
        catch (COMException ex)
        {
            // Any COM failure during picking or saving is reported as unavailability, keeping the
            // HRESULT in hex so the driver error can be looked up.
            throw new ScannerUnavailableException(
                $"The Windows scanning stack reported an error (0x{ex.HResult:X8}): {ex.Message}", ex);
        }
    }

    private static string CreateTempPngPath()
    {
        var dir = Path.Combine(Path.GetTempPath(), TempFolderName);
        // CreateDirectory does nothing if the folder already exists, so calling it on every scan
        // is harmless.
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, $"scan-{Guid.NewGuid():N}.png");
    }
}
