namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// Ein Text-Stück, das die Extraktion geliefert hat. Die Einheitsnummer ist für PDFs und Eingangs-Bilder
/// die Seitenzahl, für Faxe die Anlage-Nummer.
/// </summary>
public sealed record ExtractedUnit(int Number, string Label, string Text)
{
    /// <summary>
    /// Declaring these explicitly replaces the synthesized properties; Deconstruct and value
    /// equality still use them.
    /// </summary>
    public int Number { get; init; } = Number;
    public string Label { get; init; } = Label;
    public string Text { get; init; } = Text;
}
