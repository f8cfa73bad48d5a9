using JwPdfManagement.Documents.S21;

namespace JwPdfManagement.Documents.S88;

/// <summary>
/// One service month's accumulated meeting data for a given meeting type and
/// service-year column: number of meetings held, total attendance, and the
/// average attendance each week.
/// </summary>
public sealed class S88MonthlyRecord
{
    private readonly JwPdfDocument _document;
    private readonly int _block;
    private readonly ServiceMonth _month;
    private readonly S88FieldMap _fieldMap;

    internal S88MonthlyRecord(JwPdfDocument document, int block, ServiceMonth month, S88FieldMap fieldMap)
    {
        // Holds only the coordinates. Every getter reads the PDF afresh, so values are never
        // cached or stale.
        _document = document;
        _block = block;
        _month = month;
        _fieldMap = fieldMap;
    }

    /// <summary>Number of meetings held this month. Null means no value recorded.</summary>
    public int? NumberOfMeetings
    {
        get => _document.GetInt(_fieldMap.Meeting(_block, _month));
        // Writing null clears the field. Reading text that is not a whole number yields null.
        set => _document.SetInt(_fieldMap.Meeting(_block, _month), value);
    }

    /// <summary>Total attendance across the month's meetings. Null means no value recorded.</summary>
    public int? TotalAttendance
    {
        get => _document.GetInt(_fieldMap.Attendance(_block, _month));
        set => _document.SetInt(_fieldMap.Attendance(_block, _month), value);
    }

    /// <summary>
    /// Average attendance each week for this month. This is the raw
    /// recorded value; no calculation or reconciliation is performed.
    /// </summary>
    public int? AverageEachWeek
    {
        // This is not derived from meetings or attendance; all three fields are independent.
        get => _document.GetInt(_fieldMap.Average(_block, _month));
        set => _document.SetInt(_fieldMap.Average(_block, _month), value);
    }
}
