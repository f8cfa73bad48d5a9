namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Arkusz nie jest prawidłowym arkuszem kontaktów. Komunikat jest już gotowy do pokazania.
/// </summary>
public sealed class ContactSheetFormatException(string message) : Exception(message);
