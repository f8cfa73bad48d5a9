/*
 * Builds the single S-88-P field-name table: four numbered blocks, each with a service-year field,
 * an average-total field and per-month meeting, attendance and average fields. Detect always
 * returns this one map without inspecting the PDF; only DetectVersion looks for the marker field
 * and reports Unknown when it is missing.
 */
using System.Collections.Frozen;
using JwPdfManagement.Documents.S21;
using JwPdfManagement.Pdf;

namespace JwPdfManagement.Documents.S88;

/// <summary>
/// The complete mapping from S-88-P semantic concepts to raw AcroForm field
/// names. This is the single place in the component that knows the form
/// layout; everything else works only with the semantic wrappers.
/// </summary>
internal sealed class S88FieldMap
{
    internal static readonly S88FieldMap Current = new S88FieldMap();

    /// <summary>The marker field that identifies the detected layout.</summary>
    private const string Marker = "Service Year_1";

    private readonly FrozenDictionary<int, string> _serviceYear;
    private readonly FrozenDictionary<int, string> _averageTotal;
    private readonly FrozenDictionary<int, FrozenDictionary<ServiceMonth, string>> _meetings;
    private readonly FrozenDictionary<int, FrozenDictionary<ServiceMonth, string>> _attendance;
    private readonly FrozenDictionary<int, FrozenDictionary<ServiceMonth, string>> _average;

    /// <summary>
    /// Shared month-to-band rule: a month whose enum value is 20 gives band 1, so its attendance
    /// name in block 3 is "3-Attendance_1".
    /// </summary>
    internal static int BandIndex(ServiceMonth month) => (int)month - 19;

    private S88FieldMap()
    {
        var blocks = new[] { 1, 2, 3, 4 };
        var months = Enum.GetValues<ServiceMonth>();
        _serviceYear = blocks.ToFrozenDictionary(n => n, n => $"Service Year_{n}");
        _averageTotal = blocks.ToFrozenDictionary(n => n, n => $"{n}-Average_Total");
        _meetings = MonthlyRecordForBlocks("Meeting");
        _attendance = MonthlyRecordForBlocks("Attendance");
        _average = MonthlyRecordForBlocks("Average");

        // Builds a block-to-month-to-name table for one measure; it is only called after blocks
        // and months are assigned, so the captured arrays are ready.
        FrozenDictionary<int, FrozenDictionary<ServiceMonth, string>> MonthlyRecordForBlocks(string measure) =>
            blocks.ToFrozenDictionary(
                n => n,
                n => months.ToFrozenDictionary(m => m, m => $"{n}-{measure}_{BandIndex(m)}"));
    }

    /// <summary>
    /// Each lookup throws KeyNotFoundException for a block outside 1 to 4, since only those keys
    /// are built.
    /// </summary>
    internal string ServiceYear(int block) => _serviceYear[block];
    internal string AverageTotal(int block) => _averageTotal[block];
    internal string Meeting(int block, ServiceMonth month) => _meetings[block][month];
    internal string Attendance(int block, ServiceMonth month) => _attendance[block][month];
    internal string Average(int block, ServiceMonth month) => _average[block][month];

    /// <summary>
    /// The PDF is not consulted here, so an unrecognized file is still addressed with these names.
    /// </summary>
    internal static S88FieldMap Detect(IPdfFieldAccessor accessor) => Current;

    internal static S88FormVersion DetectVersion(IPdfFieldAccessor accessor) =>
        accessor.HasField(Marker) ? S88FormVersion.Current : S88FormVersion.Unknown;
}
