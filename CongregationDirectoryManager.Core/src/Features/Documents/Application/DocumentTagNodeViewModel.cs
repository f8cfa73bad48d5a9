using CommunityToolkit.Mvvm.ComponentModel;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>A tag of the tree layout with the listed documents that carry it; the untagged node gathers the rest.</summary>
public sealed partial class DocumentTagNodeViewModel(string name, string? color, bool isUntagged, IReadOnlyList<DocumentTreeLeafViewModel> children)
    : ObservableObject
{
    public string Name { get; } = name;

    public string? Color { get; } = color;

    public bool IsUntagged { get; } = isUntagged;

    public IReadOnlyList<DocumentTreeLeafViewModel> Children { get; } = children;

    public int DocumentCount => Children.Count;

    public string ToolTip => $"{Name}: {DocumentCount} {DocumentsViewModel.DocumentWord(DocumentCount)}";

    [ObservableProperty]
    public partial bool IsExpanded { get; set; } = true;
}
