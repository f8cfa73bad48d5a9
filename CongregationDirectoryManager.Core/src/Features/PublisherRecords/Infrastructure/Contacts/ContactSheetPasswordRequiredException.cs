namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Plik arkusza kontaktów jest chroniony hasłem, a podane hasło jest nieprawidłowe albo go
/// brakuje. Odróżnia „zły plik" (zwykły <see cref="ContactSheetFormatException"/>) od braku
/// właściwego hasła.
/// </summary>
public sealed class ContactSheetPasswordRequiredException(string filePath, bool wrongPassword)
    : Exception(wrongPassword
        ? $"Nieprawidłowe hasło do pliku „{Path.GetFileName(filePath)}”."
        : $"Plik „{Path.GetFileName(filePath)}” jest chroniony hasłem.")
{
    /// <summary>Ścieżka pliku.</summary>
    public string FilePath { get; } = filePath;

    /// <summary>Prawda, gdy hasło było podane, ale nieprawidłowe.</summary>
    public bool WrongPassword { get; } = wrongPassword;
}
