using System.Collections.Frozen;
using JwPdfManagement.Pdf;

namespace JwPdfManagement.Documents.S21;

/// <summary>
/// Typed wrapper around an S-21 "Publisher's Field Service Report" PDF.
/// Supports both the current layout (11/23) and the legacy layout (11/21).
/// </summary>
public sealed class S21Document : JwPdfDocument
{
    private readonly S21FieldMap _fieldMap;
    private readonly S21FormVersion _version;
    private readonly FrozenDictionary<ServiceMonth, S21MonthlyRecord> _records;

    private S21Document(IPdfFieldAccessor accessor)
        : base(accessor)
    {
        // Detect falls back to the legacy map even when DetectVersion reports Unknown, so an
        // unrecognized PDF is read with legacy field names.
        _fieldMap = S21FieldMap.Detect(accessor);
        _version = S21FieldMap.DetectVersion(accessor);
        // Records capture the chosen map, so one document never mixes the two layouts.
        _records = Enum.GetValues<ServiceMonth>().ToFrozenDictionary(m => m, m => new S21MonthlyRecord(this, m, _fieldMap));
    }

    /// <summary>
    /// Opens an existing S-21 PDF from <paramref name="filePath"/>. The file
    /// is not modified until <see cref="JwPdfDocument.Save()"/> or
    /// <see cref="JwPdfDocument.SaveAs(string)"/> is called.
    /// </summary>
    public static S21Document Open(string filePath)
    {
        var accessor = PdfSharpFieldAccessor.Open(filePath);
        // Disposes the accessor if construction fails. On success, the document owns it.
        try
        {
            return new S21Document(accessor);
        }
        catch
        {
            accessor.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Opens an existing S-21 PDF from <paramref name="stream"/>. The stream
    /// is not modified until <see cref="JwPdfDocument.SaveAs(Stream)"/> is
    /// called with a writable stream.
    /// </summary>
    public static S21Document Open(Stream stream)
    {
        var accessor = PdfSharpFieldAccessor.Open(stream);
        try
        {
            return new S21Document(accessor);
        }
        catch
        {
            accessor.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Creates a new S-21 document from the bundled form template. Nothing
    /// is written to disk until <see cref="JwPdfDocument.SaveAs(string)"/>
    /// or <see cref="JwPdfDocument.SaveAs(Stream)"/> is called.
    /// </summary>
    public static S21Document Create(S21FormVersion version = S21FormVersion.V11_23)
    {
        // The template stream is disposed at the end of Create, so the accessor must not depend on
        // it afterwards.
        using var stream = S21Templates.OpenTemplate(version);
        var accessor = PdfSharpFieldAccessor.Open(stream);

        try
        {
            return new S21Document(accessor);
        }
        catch
        {
            accessor.Dispose();
            throw;
        }
    }

    /// <summary>The detected S-21 edition (<see cref="S21FormVersion.Unknown"/> if no known layout was recognized).</summary>
    public S21FormVersion Version => _version;
    
    /// <summary>A lightweight, label-oriented version string for the detected edition.</summary>
    public string VersionLabel => _version switch
    {
        S21FormVersion.V11_21 => "S-21-P 11/21",
        S21FormVersion.V11_23 => "S-21-P 11/23",
        _ => string.Empty,
    };

    /// <summary>The S-21 "Service Year" text field.</summary>
    public string? ServiceYear { get => GetText(_fieldMap.ServiceYear); set => SetText(_fieldMap.ServiceYear, value); }

    /// <summary>The publisher's name, stored verbatim.</summary>
    public string? PublisherName { get => GetText(_fieldMap.PublisherName); set => SetText(_fieldMap.PublisherName, value); }

    /// <summary>The publisher's date of birth, as entered (free text, not parsed or normalized).</summary>
    public string? DateOfBirth { get => GetText(_fieldMap.DateOfBirth); set => SetText(_fieldMap.DateOfBirth, value); }

    /// <summary>The publisher's date of baptism, as entered (free text, not parsed or normalized).</summary>
    public string? DateOfBaptism { get => GetText(_fieldMap.DateOfBaptism); set => SetText(_fieldMap.DateOfBaptism, value); }

    /// <summary>
    /// The publisher's gender, or null if neither or both form boxes are
    /// marked. Setting marks the matching box and clears the other.
    /// </summary>
    public Gender? Gender
    {
        get
        {
            var male = GetCheckBox(_fieldMap.GenderMale);
            var female = GetCheckBox(_fieldMap.GenderFemale);
            // Both boxes marked is treated like neither: it returns null rather than picking one.
            return (male, female) switch
            {
                (true, false) => JwPdfManagement.Documents.S21.Gender.Male,
                (false, true) => JwPdfManagement.Documents.S21.Gender.Female,
                _ => null,
            };
        }
        set
        {
            // Setting null clears both boxes. Any value writes both boxes, so the pair can never
            // be left double-marked.
            SetCheckBox(_fieldMap.GenderMale, value == JwPdfManagement.Documents.S21.Gender.Male);
            SetCheckBox(_fieldMap.GenderFemale, value == JwPdfManagement.Documents.S21.Gender.Female);
        }
    }

    /// <summary>
    /// The publisher's hope designation, or null if neither or both boxes
    /// are marked. Setting marks the matching box and clears the other.
    /// </summary>
    public HopeDesignation? Hope
    {
        get
        {
            var otherSheep = GetCheckBox(_fieldMap.OtherSheep);
            var anointed = GetCheckBox(_fieldMap.Anointed);
            return (otherSheep, anointed) switch
            {
                (true, false) => HopeDesignation.OtherSheep,
                (false, true) => HopeDesignation.Anointed,
                _ => null,
            };
        }
        set
        {
            // As with gender, null clears both, and both boxes are always rewritten.
            SetCheckBox(_fieldMap.OtherSheep, value == HopeDesignation.OtherSheep);
            SetCheckBox(_fieldMap.Anointed, value == HopeDesignation.Anointed);
        }
    }

    /// <summary>
    /// The publisher's appointments and pioneer statuses, as a flags value.
    /// Reading an unset box yields no flag; setting replaces the whole set.
    /// <see cref="AppointmentType.SpecialPioneer"/> and
    /// <see cref="AppointmentType.FieldMissionary"/> exist only on the
    /// current layout: on a legacy PDF there are no such boxes, so they
    /// always read false and setting them has no effect.
    /// </summary>
    public AppointmentType Appointments
    {
        get
        {
            var result = AppointmentType.None;
            if (GetCheckBox(_fieldMap.Elder))
            {
                result |= AppointmentType.Elder;
            }

            if (GetCheckBox(_fieldMap.MinisterialServant))
            {
                result |= AppointmentType.MinisterialServant;
            }

            if (GetCheckBox(_fieldMap.RegularPioneer))
            {
                result |= AppointmentType.RegularPioneer;
            }

            // The field name is null on the legacy layout, and the check is skipped so that no
            // missing field is queried.
            if (_fieldMap.SpecialPioneer is { } specialPioneer && GetCheckBox(specialPioneer))
            {
                result |= AppointmentType.SpecialPioneer;
            }

            if (_fieldMap.FieldMissionary is { } fieldMissionary && GetCheckBox(fieldMissionary))
            {
                result |= AppointmentType.FieldMissionary;
            }

            return result;
        }
        set
        {
            // Every existing box is rewritten, so flags absent from the value are cleared. On
            // legacy PDFs the two newer flags are silently dropped.
            SetCheckBox(_fieldMap.Elder, value.HasFlag(AppointmentType.Elder));
            SetCheckBox(_fieldMap.MinisterialServant, value.HasFlag(AppointmentType.MinisterialServant));
            SetCheckBox(_fieldMap.RegularPioneer, value.HasFlag(AppointmentType.RegularPioneer));
            if (_fieldMap.SpecialPioneer is { } specialPioneer)
            {
                SetCheckBox(specialPioneer, value.HasFlag(AppointmentType.SpecialPioneer));
            }

            if (_fieldMap.FieldMissionary is { } fieldMissionary)
            {
                SetCheckBox(fieldMissionary, value.HasFlag(AppointmentType.FieldMissionary));
            }
        }
    }

    /// <summary>Gets the monthly ("Record of Field Service") record for <paramref name="month"/>.</summary>
    public S21MonthlyRecord this[ServiceMonth month] => _records[month];

    /// <summary>Gets the monthly record for the given <see cref="ServiceMonth"/>.</summary>
    public S21MonthlyRecord GetMonth(ServiceMonth month) => _records[month];

    /// <summary>All twelve monthly records, looked up by <see cref="ServiceMonth"/>.</summary>
    public IReadOnlyDictionary<ServiceMonth, S21MonthlyRecord> MonthlyRecords => _records;

    /// <summary>
    /// The report's total hour count for all months. This is exactly the
    /// number entered -- never reconciled against the twelve monthly
    /// records.
    /// </summary>
    public int? TotalHours { get => GetInt(_fieldMap.TotalHours); set => SetInt(_fieldMap.TotalHours, value); }

    /// <summary>The report's remarks value for the all-months total row.</summary>
    public string? TotalRemarks { get => GetText(_fieldMap.TotalRemarks); set => SetText(_fieldMap.TotalRemarks, value); }
}
