namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>One page acquired in a scan session: its temporary image file and its number.</summary>
public sealed class ScannedPageViewModel(string path, int number)
{
    public string Path { get; } = path;

    public int Number { get; } = number;

    public string Label => Number.ToString(System.Globalization.CultureInfo.CurrentCulture);
}
