using System.Runtime.InteropServices;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Ocr;

/// <summary>
/// Decides whether the Polish OCR engine can actually run on this machine. The result is
/// cached after the first check: it cannot change without an app update.
/// </summary>
/// <remarks>
/// The native library is probed with <see cref="NativeLibrary.TryLoad(string, out nint)"/>, not
/// merely for its presence on disk. A missing Visual C++ x64 runtime, or an x64/ARM mix-up, leaves
/// the DLL present but unloadable, and that must read as
/// <see cref="OcrProblem.MissingNativeLibrary"/> rather than as an available engine that then fails
/// on every page.
/// </remarks>
public sealed class OcrAvailabilityProbe : IOcrAvailability
{
    private readonly string _tessdataDirectory;
    private readonly string _nativeDirectory;
    private OcrAvailability? _cached;
    private readonly Lock _gate = new();

    public OcrAvailabilityProbe(string? tessdataDirectory = null, string? nativeDirectory = null)
    {
        _tessdataDirectory = tessdataDirectory ?? Path.Combine(AppContext.BaseDirectory, "tessdata");
        _nativeDirectory = nativeDirectory ?? Path.Combine(AppContext.BaseDirectory, "x64");
    }

    public OcrAvailability Check()
    {
        // The gate makes concurrent first calls run the probe once; later calls return the cached
        // result, including a failure, for the life of this instance.
        using var _ = _gate.EnterScope();
        return _cached ??= Probe();
    }

    private OcrAvailability Probe()
    {
        // Only the Polish model is checked; without it nothing else is probed.
        var models = Path.Combine(_tessdataDirectory, "pol.traineddata");
        if (!File.Exists(models))
        {
            return new OcrAvailability(false, OcrProblem.MissingTessdata, models);
        }

        // The pattern search means any matching file name counts; the highest-sorting one is
        // chosen.
        var lib = FindNative("tesseract5*.dll");
        if (lib is null)
        {
            return new OcrAvailability(false, OcrProblem.MissingNativeLibrary, Path.Combine(_nativeDirectory, "tesseract5*.dll"));
        }

        // Leptonica is the other half of the pair TesseractOCR needs; check for it before loading
        // Tesseract so a missing dependency is reported as such.
        if (FindNative("leptonica-*.dll") is null)
        {
            return new OcrAvailability(false, OcrProblem.MissingNativeLibrary, Path.Combine(_nativeDirectory, "leptonica-*.dll"));
        }

        // On load failure, report the file name that failed — the one resolved by FindNative.
        if (!NativeLibrary.TryLoad(lib, out _))
        {
            // This outcome reports a message in place of the path the other failures report.
            return new OcrAvailability(false, OcrProblem.MissingNativeLibrary,
                $"'{Path.GetFileName(lib)}' is present but failed to load — the Microsoft Visual C++ 2022 x64 runtime is likely missing.");
        }

        // A successful load is not freed; the handle is discarded.
        return new OcrAvailability(true, OcrProblem.None, null);
    }

    // Deterministic tie-break (Ordinal) so the chosen DLL is stable when more than one version
    // matches the pattern, e.g. mid-upgrade before the older file has been removed.
    private string? FindNative(string pattern) =>
        Directory.Exists(_nativeDirectory)
            ? Directory.GetFiles(_nativeDirectory, pattern)
                .OrderByDescending(f => f, StringComparer.Ordinal)
                .FirstOrDefault()
            : null;
}
