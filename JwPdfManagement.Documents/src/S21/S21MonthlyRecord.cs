namespace JwPdfManagement.Documents.S21;

/// <summary>
/// One column of the S-21 table: a publisher's ministry record for one
/// service year month (Sep .. Aug).
/// </summary>
public sealed class S21MonthlyRecord
{
    /// <summary>
    /// Holds no field values itself; every property reads or writes the shared document, so two
    /// records for the same month see each other's changes.
    /// </summary>
    private readonly JwPdfDocument _document;
    private readonly ServiceMonth _month;
    private readonly S21FieldMap _fieldMap;

    internal S21MonthlyRecord(JwPdfDocument document, ServiceMonth month, S21FieldMap fieldMap)
    {
        _document = document;
        _month = month;
        _fieldMap = fieldMap;
    }

    /// <summary>Whether the publisher shared in the ministry.</summary>
    public bool ParticipatedInMinistry
    {
        get
        {
            string field = _fieldMap.SharedInMinistry(_month);
            // Some form versions use a check box here and others a text field; for a text field
            // any non-empty value counts as participation.
            return _fieldMap.SharedInMinistryIsCheckBox
                ? _document.GetCheckBox(field)
                : !string.IsNullOrEmpty(_document.GetText(field));
        }
        set
        {
            string field = _fieldMap.SharedInMinistry(_month);
            if (_fieldMap.SharedInMinistryIsCheckBox) _document.SetCheckBox(field, value);
            else _document.SetText(field, value ? "X" : null);
        }
    }

    /// <summary>Number of Bible studies conducted.</summary>
    public string? BibleStudies
    {
        get => _document.GetText(_fieldMap.BibleStudies(_month));
        set => _document.SetText(_fieldMap.BibleStudies(_month), value);
    }

    /// <summary>Publisher participated as an auxiliary pioneer.</summary>
    public bool AuxiliaryPioneer
    {
        get
        {
            string field = _fieldMap.AuxiliaryPioneer(_month);
            // Same check box versus text field split as for participation, decided by the field
            // map of the form version.
            return _fieldMap.AuxiliaryPioneerIsCheckBox
                ? _document.GetCheckBox(field)
                : !string.IsNullOrEmpty(_document.GetText(field));
        }
        set
        {
            string field = _fieldMap.AuxiliaryPioneer(_month);
            if (_fieldMap.AuxiliaryPioneerIsCheckBox) _document.SetCheckBox(field, value);
            else _document.SetText(field, value ? "X" : null);
        }
    }

    /// <summary>Hours spent in the ministry this month.</summary>
    public int? Hours
    {
        // Null means the field is empty; conversion between text and number is left to the
        // document.
        get => _document.GetInt(_fieldMap.Hours(_month));
        set => _document.SetInt(_fieldMap.Hours(_month), value);
    }

    /// <summary>Remarks for this month.</summary>
    public string? Remarks
    {
        get => _document.GetText(_fieldMap.Remarks(_month));
        set => _document.SetText(_fieldMap.Remarks(_month), value);
    }
}
