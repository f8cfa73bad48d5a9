// Stand-in for the TesseractOCR wrapper package, which no package registry here serves. It holds
// only the members TesseractOcrEngine calls and hands the recognition to Debian's `tesseract`
// program (apt packages tesseract-ocr and tesseract-ocr-pol), reading the words' confidences
// from its TSV output.
using System.Diagnostics;
using System.Globalization;

namespace TesseractOCR.Enums
{
    public enum EngineMode
    {
        TesseractOnly = 0,
        LstmOnly = 1,
        TesseractAndLstm = 2,
        Default = 3,
    }
}

namespace TesseractOCR.Pix
{
    /// <summary>An image held as its encoded bytes (PNG, JPEG, BMP, TIFF).</summary>
    public sealed class Image : IDisposable
    {
        private Image(byte[] bytes) => Bytes = bytes;

        internal byte[] Bytes { get; }

        public static Image LoadFromMemory(byte[] bytes) => new(bytes ?? throw new ArgumentNullException(nameof(bytes)));

        public void Dispose()
        {
        }
    }
}

namespace TesseractOCR
{
    /// <summary>A recognition engine for one tessdata folder, language and engine mode.</summary>
    public sealed class Engine : IDisposable
    {
        private readonly string _dataPath;
        private readonly string _language;
        private readonly Enums.EngineMode _mode;

        public Engine(string dataPath, string language, Enums.EngineMode engineMode)
        {
            foreach (var model in language.Split('+'))
            {
                if (!File.Exists(Path.Combine(dataPath, model + ".traineddata")))
                    throw new InvalidOperationException($"Failed to initialise tesseract engine: no {model}.traineddata in {dataPath}.");
            }
            _dataPath = dataPath;
            _language = language;
            _mode = engineMode;
        }

        public Page Process(Pix.Image image)
        {
            ArgumentNullException.ThrowIfNull(image);
            var work = Directory.CreateTempSubdirectory("cdm-ocr-");
            try
            {
                var input = Path.Combine(work.FullName, "page");
                File.WriteAllBytes(input, image.Bytes);
                var output = Path.Combine(work.FullName, "out");
                var start = new ProcessStartInfo("tesseract")
                {
                    ArgumentList = { input, output, "--tessdata-dir", _dataPath, "-l", _language, "--oem", ((int)_mode).ToString(CultureInfo.InvariantCulture),
                        "-c", "tessedit_create_txt=1", "-c", "tessedit_create_tsv=1" },
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    // One OpenMP thread: tesseract's threads spin and crawl on a busy machine.
                    Environment = { ["OMP_THREAD_LIMIT"] = "1" },
                };
                using var process = System.Diagnostics.Process.Start(start) ?? throw new InvalidOperationException("Could not start tesseract.");
                var errors = process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException($"tesseract failed ({process.ExitCode}): {errors.Result.Trim()}");
                return new Page(File.ReadAllText(output + ".txt"), MeanWordConfidence(File.ReadAllLines(output + ".tsv")));
            }
            finally
            {
                work.Delete(recursive: true);
            }
        }

        /// <summary>The mean of the word rows' confidences (column 11, 0..100) as 0..1; 0 when no word was read.</summary>
        private static float MeanWordConfidence(string[] tsv)
        {
            var confidences = tsv.Skip(1)
                .Select(line => line.Split('\t'))
                .Where(cells => cells.Length >= 12 && cells[0] == "5" && cells[11].Trim().Length > 0)
                .Select(cells => float.Parse(cells[10], CultureInfo.InvariantCulture))
                .Where(c => c >= 0)
                .ToList();
            return confidences.Count == 0 ? 0f : confidences.Average() / 100f;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The result of recognising one image.</summary>
    public sealed class Page(string text, float meanConfidence) : IDisposable
    {
        public string Text { get; } = text;

        public float MeanConfidence { get; } = meanConfidence;

        public void Dispose()
        {
        }
    }
}
