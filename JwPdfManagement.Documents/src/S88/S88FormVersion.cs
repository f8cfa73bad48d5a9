namespace JwPdfManagement.Documents.S88;

/// <summary>Versions of the S-88 form.</summary>
public enum S88FormVersion
{
    /// <summary>
    /// Default value; no template or field map is implied for it.
    /// </summary>
    Unknown,
    Current,
}

public enum S88MeetingType
{
    Midweek,
    Weekend,
}
