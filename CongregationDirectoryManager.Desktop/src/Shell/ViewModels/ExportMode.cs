namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// The file format an export menu item asks for. The S-21 export writes PDF cards whatever the
/// mode; the contact export writes the workbook or the editable PDF form.
/// </summary>
public enum ExportMode
{
    Excel,
    Pdf,
}
