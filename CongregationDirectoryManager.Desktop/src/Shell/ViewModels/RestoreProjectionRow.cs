/*
 * Pairs a text label with an integer count; two rows are equal when both Label and Count match.
 */
namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

public sealed record RestoreProjectionRow(string Label, int Count);
