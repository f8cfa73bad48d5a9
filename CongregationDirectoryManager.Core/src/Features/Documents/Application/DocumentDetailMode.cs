namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>Tryb DocumentDetailViewModel.</summary>
public enum DocumentDetailMode
{
    /// <summary>
    /// Editable is the zero value, so an unset mode allows editing.
    /// </summary>
    Editable,
    /// <summary>
    /// Podgląd tylko do odczytu.
    /// </summary>
    ReadOnly,
}
