using System.Collections.Frozen;
using JwPdfManagement.Documents.S21;

namespace JwPdfManagement.Documents.S88;

/// <summary>
/// One service-year column of the S-88-P form: the service year it covers
/// plus the twelve monthly records under it and the total average. See
/// <see cref="S88MeetingSection.this[int]"/> for blank-safe addressing by
/// stable 1-based column number.
/// </summary>
public sealed class S88YearColumn
{
    private readonly JwPdfDocument _document;
    private readonly S88FieldMap _fieldMap;
    private readonly int _block;
    private readonly FrozenDictionary<ServiceMonth, S88MonthlyRecord> _records;

    internal S88YearColumn(JwPdfDocument document, S88MeetingType meetingType, int column, S88FieldMap fieldMap)
    {
        _document = document;
        _fieldMap = fieldMap;
        MeetingType = meetingType;
        Column = column;
        // Combines meeting type and 1-based column into the field-map block. The meeting type's
        // enum values must make this land in 1..4, or every field lookup throws
        // KeyNotFoundException.
        _block = ((int)meetingType * 2) + column;
        // One record is built per ServiceMonth value, so the dictionary always holds every month.
        _records = Enum.GetValues<ServiceMonth>().ToFrozenDictionary(m => m, m => new S88MonthlyRecord(document, _block, m, fieldMap));
    }

    /// <summary>Which meeting type this column belongs to (midweek or weekend).</summary>
    public S88MeetingType MeetingType { get; }

    /// <summary>This column's stable 1-based slot within its meeting-type row (1 or 2).</summary>
    public int Column { get; }

    /// <summary>The service year this column records, as entered (e.g. "2025-2026").</summary>
    public string? ServiceYear
    {
        // Returns null when no value is entered. Setting null or empty clears the field.
        get => _document.GetText(_fieldMap.ServiceYear(_block));
        set => _document.SetText(_fieldMap.ServiceYear(_block), value);
    }

    /// <summary>The form's total of the monthly average-each-week values, exactly as recorded.</summary>
    public int? AverageTotal
    {
        get => _document.GetInt(_fieldMap.AverageTotal(_block));
        set => _document.SetInt(_fieldMap.AverageTotal(_block), value);
    }

    /// <summary>Gets the monthly record for <paramref name="month"/>.</summary>
    public S88MonthlyRecord this[ServiceMonth month] => _records[month];

    /// <summary>Gets the monthly record for <paramref name="month"/>.</summary>
    public S88MonthlyRecord GetMonth(ServiceMonth month) => _records[month];

    /// <summary>All twelve monthly records, looked up by <see cref="ServiceMonth"/>.</summary>
    public IReadOnlyDictionary<ServiceMonth, S88MonthlyRecord> MonthlyRecords => _records;
}
