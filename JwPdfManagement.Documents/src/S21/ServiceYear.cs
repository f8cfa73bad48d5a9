namespace JwPdfManagement.Documents.S21;

/// <summary>One month of the S-21 service year (September .. August).</summary>
public enum ServiceMonth
{
    /// <summary>
    /// The values start at 20, not 0 or 9, so code must not treat them as calendar month numbers or
    /// array indexes; use the field map to find each month's fields.
    /// </summary>
    September = 20,
    October = 21,
    November = 22,
    December = 23,
    January = 24,
    February = 25,
    March = 26,
    April = 27,
    May = 28,
    June = 29,
    July = 30,
    August = 31,
}

/// <summary>Versions of the S-21 form.</summary>
public enum S21FormVersion
{
    /// <summary>
    /// First member, so it is the value of a default or uninitialized version.
    /// </summary>
    Unknown,

    /// <summary>S-21 v11.21.</summary>
    V11_21,

    /// <summary>S-21 v11.23.</summary>
    V11_23,
}

/// <summary>Sex of the publisher.</summary>
public enum Gender
{
    Male,
    Female,
}

/// <summary>Hope designation of the publisher.</summary>
public enum HopeDesignation
{
    OtherSheep,
    Anointed,
}

/// <summary>
/// Publisher appointments. A publisher can hold several, hence the flags.
/// </summary>
[Flags]
public enum AppointmentType
{
    None = 0,
    Elder = 1 << 0,
    MinisterialServant = 1 << 1,
    RegularPioneer = 1 << 2,
    SpecialPioneer = 1 << 3,
    FieldMissionary = 1 << 4,
}
