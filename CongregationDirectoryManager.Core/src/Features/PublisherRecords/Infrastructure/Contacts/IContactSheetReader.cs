namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>Reads the raw rows of a contact sheet, retrying with <paramref name="password"/> for a protected file.</summary>
public interface IContactSheetReader
{
    IReadOnlyList<RawContactRow> Read(string filePath, string? password = null);
}
