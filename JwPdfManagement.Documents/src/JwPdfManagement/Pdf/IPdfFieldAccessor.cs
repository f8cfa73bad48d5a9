namespace JwPdfManagement.Pdf;

/// <summary>
/// Small PDF field access seam used by the document layer.
/// </summary>
public interface IPdfFieldAccessor : IDisposable
{
    /// <summary>
    /// Static abstract members let generic code open an implementation through a type parameter
    /// without an instance.
    /// </summary>
    static abstract IPdfFieldAccessor Open(string filePath);

    static abstract IPdfFieldAccessor Open(Stream stream);

    bool HasField(string fieldName);

    string? GetTextField(string fieldName);

    void SetTextField(string fieldName, string? value);

    bool GetCheckBox(string fieldName);

    void SetCheckBox(string fieldName, bool value);

    /// <summary>
    /// Writes back to the source the accessor was opened from, unlike SaveAs.
    /// </summary>
    void Save();

    void SaveAs(string filePath);

    void SaveAs(Stream stream);
}
