namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>How many S-21 files one import takes: one person's cards of several service years.</summary>
internal static class S21FileSelection
{
    public const int MaximumCount = 10;
}
