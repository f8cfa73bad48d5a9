using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using tesseract = TesseractOCR;
using tesseractEnums = TesseractOCR.Enums;
using tesseractPix = TesseractOCR.Pix;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Ocr;

/// <summary>
/// <see cref="IOcrEngine"/> over a <see cref="tesseract.Engine"/> per language. <c>Process</c> is not
/// thread-safe and an engine triggers a model load on first use, so each language's engine is built
/// lazily (once) and calls serialise through a lock. Language selection prefers the configured
/// <see cref="AppSettingKeys.DocumentsOcrLanguage"/> (Polish by default); <c>pol+eng</c> falls back to
/// <c>pol</c> when the English model isn't installed.
/// </summary>
public sealed class TesseractOcrEngine : IOcrEngine, IDisposable
{
    private const string DefaultLanguage = "pol";

    private readonly ISettingsStore _settings;
    private readonly string _tessdataDirectory;
    private readonly SemaphoreSlim _engineLock = new(1, 1);
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<tesseract.Engine>> _engines =
        new(StringComparer.Ordinal);

    public TesseractOcrEngine(ISettingsStore settings, string? tessdataDirectory = null)
    {
        ArgumentNullException.ThrowIfNull(settings);
        _settings = settings;
        _tessdataDirectory = tessdataDirectory ?? Path.Combine(AppContext.BaseDirectory, "tessdata");
    }

    public OcrPageResult Recognize(byte[] png, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(png);
        ct.ThrowIfCancellationRequested();

        // The engine is resolved before taking the lock, so the lazy model load for a new language
        // is guarded by the Lazy rather than by the semaphore.
        var engine = ResolveEngine();
        // Wait honours the token, so a cancelled caller stops queueing behind a long Process call
        // without ever holding the lock.
        _engineLock.Wait(ct);
        try
        {
            using var pix = tesseractPix.Image.LoadFromMemory(png);
            using var page = engine.Process(pix);
            // MeanConfidence is clamped to 0..1 before scaling, so a page reporting 0.873 becomes
            // 87 and an out-of-range value can never leave 0..100.
            var confidence = (int)Math.Round(Math.Clamp(page.MeanConfidence, 0f, 1f) * 100f);
            return new OcrPageResult(page.Text ?? string.Empty, confidence);
        }
        finally
        {
            _engineLock.Release();
        }
    }

    private tesseract.Engine ResolveEngine()
    {
        var language = ResolveLanguage();
        // GetOrAdd may run the factory twice under a race, but only the Lazy wrapper is
        // duplicated; the Lazy that is kept builds the engine once.
        return _engines.GetOrAdd(
            language,
            lang => new Lazy<tesseract.Engine>(() => new tesseract.Engine(
                _tessdataDirectory,
                lang,
                tesseractEnums.EngineMode.LstmOnly))).Value;
    }

    private string ResolveLanguage()
    {
        var configured = (_settings.Get<string>(AppSettingKeys.DocumentsOcrLanguage) ?? DefaultLanguage).Trim();
        // Any configured value other than pol or pol+eng, including an empty or whitespace string,
        // falls back to pol.
        if (configured != DefaultLanguage && configured != "pol+eng")
        {
            return DefaultLanguage;
        }

        // Only the English model is checked here; the pol model is assumed to be present in the
        // tessdata directory.
        if (configured == "pol+eng" &&
            !File.Exists(Path.Combine(_tessdataDirectory, "eng.traineddata")))
        {
            return DefaultLanguage;
        }

        return configured;
    }

    public void Dispose()
    {
        foreach (var engine in _engines.Values)
        {
            // Engines whose Lazy never ran are skipped, so Dispose does not trigger a model load
            // just to dispose it.
            if (engine.IsValueCreated)
            {
                engine.Value.Dispose();
            }
        }

        _engineLock.Dispose();
    }
}
