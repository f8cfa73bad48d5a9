namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>Parametry eksportu kontaktów.</summary>
public sealed record ContactExportRequest(
    string Destination,
    ContactExportFormat Format,
    bool IncludeInactive,
    string Password,
    ContactExportLayout Layout = ContactExportLayout.Alphabetical,
    int? ServiceYear = null,
    bool SeparateFilePerGroup = false,
    bool EditablePdf = false);

/// <summary>Jeden wiersz arkusza do zapisu (kolumny: Imię i nazwisko, Adres, Telefon, Telefon w nagłych wypadkach).</summary>
/// <param name="Key">Etykieta grupy wiersza.</param>
public sealed record ContactExportRow(string Name, string Address, string Phone, string Emergency, string Key = "");

/// <summary>Ciągły blok tabeli z nagłówkiem i wierszami.</summary>
public sealed record ContactExportBlock(string Heading, bool IsInactive, IReadOnlyList<ContactExportRow> Rows);

/// <summary>Arkusz wyjściowy (albo całość, albo jeden plik przy separacji grup).</summary>
public sealed record ContactExportSheet(string Title, IReadOnlyList<ContactExportBlock> Blocks);

/// <summary>Wynik eksportu.</summary>
public sealed record ContactExportSummary(int Exported, string Destination, ContactExportFormat Format, int FileCount = 1, bool EditablePdf = false);
