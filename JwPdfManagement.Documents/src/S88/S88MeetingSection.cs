namespace JwPdfManagement.Documents.S88;

/// <summary>
/// One meeting-type row of the S-88-P form: two service-year columns.
/// </summary>
/// <remarks>
/// Columns are accessed with a stable, 1-based, blank-slot-aware API. Empty
/// columns are NOT skipped or compacted by index: if only the second slot is
/// populated, it is still <c>GetColumn(2)</c>, never <c>GetColumn(1)</c>.
/// Confirm the meeting type using <see cref="S88YearColumn.MeetingType"/>,
/// not by position.
/// </remarks>
public sealed class S88MeetingSection
{
    /// <summary>
    /// Each S-88-P meeting row has exactly two service-year columns.
    /// </summary>
    private const int ColumnCount = 2;

    private readonly S88YearColumn[] _columns;

    internal S88MeetingSection(JwPdfDocument document, S88MeetingType meetingType, S88FieldMap fieldMap)
    {
        MeetingType = meetingType;
        // Columns are created once for slots 1 and 2 and never rebuilt, so the same column
        // instance is returned on every access.
        _columns = new S88YearColumn[ColumnCount];
        for (var i = 1; i <= ColumnCount; i++)
        {
            _columns[i - 1] = new S88YearColumn(document, meetingType, i, fieldMap);
        }
    }

    /// <summary>Which meeting type this row of the form records.</summary>
    public S88MeetingType MeetingType { get; }

    /// <summary>
    /// Gets a service-year column by its stable 1-based number (1 or 2).
    /// Blank slots are returned as empty columns, never skipped or
    /// renumbered -- see the class documentation.
    /// </summary>
    public S88YearColumn this[int column]
    {
        get
        {
            // Rejects 0 and 3. Slots are 1-based and fixed, so a blank first slot still leaves the
            // second at 2.
            if (column < 1 || column > ColumnCount)
            {
                throw new ArgumentOutOfRangeException(nameof(column), column, $"S-88 service-year column must be 1 or {ColumnCount}.");
            }

            return _columns[column - 1];
        }
    }

    /// <summary>Alias of the indexed accessor: gets a service-year column by its stable 1-based number (1 or 2).</summary>
    public S88YearColumn GetColumn(int column) => this[column];

    /// <summary>
    /// All service-year columns for this meeting type, indexed 1..2. The
    /// list length (two) is fixed by the form itself.
    /// </summary>
    public IReadOnlyList<S88YearColumn> Columns => _columns;
}
