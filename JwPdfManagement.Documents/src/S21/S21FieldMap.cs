/*
 * Holds two fixed field-name tables for the S-21 form, one per layout, built once as static
 * instances and chosen per PDF by checking which marker field exists. Most names are computed in
 * the constructor from a legacy flag: the layouts differ in prefixes, suffixes and the per-month
 * band number, while a few checkbox names are shared constants. Per-month names live in frozen
 * dictionaries keyed by every ServiceMonth value, so lookups for a defined month always succeed.
 * Callers read names through the internal accessors and pass them to the field accessor
 * themselves.
 */
using System.Collections.Frozen;
using JwPdfManagement.Pdf;

namespace JwPdfManagement.Documents.S21;

/// <summary>
/// The complete mapping from S-21 semantic concepts to raw AcroForm field
/// names, for both the current layout (11/23) and the legacy layout (11/21).
/// This is the single place in the component that knows the form layout;
/// everything else works only with the semantic accessors in
/// <see cref="S21Document"/>. Layouts are detected by field name.
/// </summary>
internal sealed class S21FieldMap
{
    /// <summary>Field name that identifies the legacy layout when the current layout's service-year field is absent.</summary>
    private const string V1Marker = "901_1_S21_Value";

    /// <summary>
    /// Shared immutable instances: every document of the same layout reuses one map, and both
    /// detection methods compare against V2's service-year name.
    /// </summary>
    internal static readonly S21FieldMap V2 = new S21FieldMap(legacy: false);
    internal static readonly S21FieldMap V1 = new S21FieldMap(legacy: true);
    private readonly string _serviceYear;
    private readonly string _publisherName;
    private readonly string _dateOfBirth;
    private readonly string _dateOfBaptism;
    private readonly string _genderMale;
    private readonly string _genderFemale;
    /// <summary>
    /// Null on the legacy layout, which has no such boxes; callers must test for null before
    /// reading or writing these.
    /// </summary>
    private readonly string? _specialPioneer;
    private readonly string? _fieldMissionary;
    private readonly FrozenDictionary<ServiceMonth, string> _sharedInMinistry;
    private readonly FrozenDictionary<ServiceMonth, string> _bibleStudies;
    private readonly FrozenDictionary<ServiceMonth, string> _auxiliaryPioneer;
    private readonly FrozenDictionary<ServiceMonth, string> _hours;
    private readonly FrozenDictionary<ServiceMonth, string> _remarks;
    private readonly string _totalHours;
    private readonly string _totalRemarks;
    /// <summary>
    /// True on the current layout, whose shared-in-ministry and auxiliary-pioneer cells are
    /// checkboxes; on the legacy layout the same cells are value fields, so callers need these
    /// flags to choose checkbox or text access.
    /// </summary>
    private readonly bool _sharedInMinistryIsCheckBox;
    private readonly bool _auxiliaryPioneerIsCheckBox;
    private readonly S21FormVersion _version;
    private readonly string _versionLabel;

    private S21FieldMap(bool legacy)
    {
        _serviceYear = legacy ? "900_11_Year_C" : "900_13_Text_C_SanSerif";
        _publisherName = legacy ? "900_1_Text" : "900_1_Text_SanSerif";
        _dateOfBirth = legacy ? "900_2_Text" : "900_2_Text_SanSerif";
        _dateOfBaptism = legacy ? "900_3_Text" : "900_5_Text_SanSerif";
        _genderMale = legacy ? "900_4_CheckBox" : "900_3_CheckBox";
        _genderFemale = legacy ? "900_5_CheckBox" : "900_4_CheckBox";
        _specialPioneer = legacy ? null : "900_11_CheckBox";
        _fieldMissionary = legacy ? null : "900_12_CheckBox";

        var months = Enum.GetValues<ServiceMonth>();

        // Legacy bands subtract 19 from the month's enum value, current bands use the value
        // itself: a month whose value is 20 maps to band 1 on legacy and band 20 on current,
        // giving "902_1_S21_Value" versus "902_20_Text_C_SanSerif" for Bible studies.
        static int BandIndex(ServiceMonth month, bool legacy) => legacy ? (int)month - 19 : (int)month;

        _sharedInMinistry = months.ToFrozenDictionary(
            m => m,
            m => legacy ? $"901_{BandIndex(m, legacy)}_S21_Value" : $"901_{BandIndex(m, legacy)}_CheckBox");
        _sharedInMinistryIsCheckBox = !legacy;

        _bibleStudies = months.ToFrozenDictionary(m => m, m => legacy ? $"902_{BandIndex(m, legacy)}_S21_Value" : $"902_{BandIndex(m, legacy)}_Text_C_SanSerif");

        _auxiliaryPioneer = months.ToFrozenDictionary(
            m => m,
            m => legacy ? $"903_{BandIndex(m, legacy)}_S21_Value" : $"903_{BandIndex(m, legacy)}_CheckBox");
        _auxiliaryPioneerIsCheckBox = !legacy;

        // Hours use the same name pattern on both layouts; only the band number differs.
        _hours = months.ToFrozenDictionary(m => m, m => $"904_{BandIndex(m, legacy)}_S21_Value");
        // Remarks differ in both prefix (906 on legacy, 905 on current) and suffix.
        _remarks = months.ToFrozenDictionary(m => m, m => legacy ? $"906_{BandIndex(m, legacy)}_Text_Scroll" : $"905_{BandIndex(m, legacy)}_Text_SanSerif");

        // Totals sit in band 13 on legacy and band 32 on current.
        _totalHours = legacy ? "904_13_S21_Value" : "904_32_S21_Value";
        _totalRemarks = legacy ? "906_13_Text_Scroll" : "905_32_Text_SanSerif";
        _version = legacy ? S21FormVersion.V11_21 : S21FormVersion.V11_23;
        _versionLabel = legacy ? "S-21-P 11/21" : "S-21-P 11/23";
    }

    /// <summary>
    /// Detects the form layout by field name: the current layout is
    /// identified by its own "Service Year" field; anything else is treated
    /// as the legacy layout.
    /// </summary>
    internal static S21FieldMap Detect(IPdfFieldAccessor accessor) =>
        accessor.HasField(S21FieldMap.V2._serviceYear) ? S21FieldMap.V2 : S21FieldMap.V1;

    /// <summary>
    /// Unlike Detect, this distinguishes three outcomes: current when its service-year field
    /// exists, legacy only when the V1Marker field exists, otherwise Unknown. A PDF with neither
    /// field therefore still gets the legacy map from Detect while its version reads Unknown.
    /// </summary>
    internal static S21FormVersion DetectVersion(IPdfFieldAccessor accessor)
    {
        if (accessor.HasField(S21FieldMap.V2._serviceYear))
        {
            return S21FormVersion.V11_23;
        }

        return accessor.HasField(S21FieldMap.V1Marker) ? S21FormVersion.V11_21 : S21FormVersion.Unknown;
    }

    internal string ServiceYear => _serviceYear;
    internal string PublisherName => _publisherName;
    internal string DateOfBirth => _dateOfBirth;
    internal string DateOfBaptism => _dateOfBaptism;
    internal string GenderMale => _genderMale;
    internal string GenderFemale => _genderFemale;
    /// <summary>
    /// These five checkbox names are identical in both layouts, so they are constants rather than
    /// per-layout fields.
    /// </summary>
    internal string OtherSheep => "900_6_CheckBox";
    internal string Anointed => "900_7_CheckBox";
    internal string Elder => "900_8_CheckBox";
    internal string MinisterialServant => "900_9_CheckBox";
    internal string RegularPioneer => "900_10_CheckBox";
    internal string? SpecialPioneer => _specialPioneer;
    internal string? FieldMissionary => _fieldMissionary;
    internal string SharedInMinistry(ServiceMonth m) => _sharedInMinistry[m];
    internal bool SharedInMinistryIsCheckBox => _sharedInMinistryIsCheckBox;
    internal string BibleStudies(ServiceMonth m) => _bibleStudies[m];
    internal string AuxiliaryPioneer(ServiceMonth m) => _auxiliaryPioneer[m];
    internal bool AuxiliaryPioneerIsCheckBox => _auxiliaryPioneerIsCheckBox;
    internal string Hours(ServiceMonth m) => _hours[m];
    internal string Remarks(ServiceMonth m) => _remarks[m];
    internal string TotalHours => _totalHours;
    internal string TotalRemarks => _totalRemarks;
    internal S21FormVersion Version => _version;
    internal string VersionLabel => _versionLabel;
}
