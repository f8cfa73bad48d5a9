using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Jeden miesiąc pioniera pomocniczego, w którym w raporcie brakuje
/// oznaczenia pioniera pomocniczego, godzin lub obu.
/// </summary>
public sealed record AuxiliaryPioneerMismatch(
    string DisplayName,
    int ServiceYear,
    ServiceMonth Month,
    string MonthName,
    bool MissingFlag,
    bool MissingHours)
{
    /// <summary>
    /// Opis braku dla miesiąca — wskazuje, czego brakuje w raporcie
    /// (oznaczenia, godzin lub obu).
    /// </summary>
    public string Reason => MissingFlag
        ? MissingHours
            ? $"{MonthName}: brak oznaczenia i godzin w raporcie"
            : $"{MonthName}: brak oznaczenia pioniera pomocniczego w raporcie"
        : $"{MonthName}: brak godzin w raporcie";
}
