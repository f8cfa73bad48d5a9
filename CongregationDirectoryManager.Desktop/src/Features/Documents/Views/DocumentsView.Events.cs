using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using CongregationDirectoryManager.Core.Features.Documents.Application;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

/// <summary>The Documents page's start and its pointer work: the pane splitter and files dropped on the page.</summary>
public partial class DocumentsView
{
    private const double MinPaneWidth = 240;
    private const double MaxPaneWidth = 720;

    public DocumentsView()
    {
        InitializeComponent();
        AddHandler(DragDrop.DropEvent, OnDrop);
    }

    private void OnSplitterDragDelta(object? sender, VectorEventArgs e)
    {
        if (DataContext is DocumentsViewModel vm)
            vm.PaneWidth = Math.Clamp(vm.PaneWidth + e.Vector.X, MinPaneWidth, MaxPaneWidth);
    }

    private void OnSplitterDragCompleted(object? sender, VectorEventArgs e) =>
        (DataContext as DocumentsViewModel)?.CommitPaneWidth();

    /// <summary>Files dropped on the page open the add dialog with them queued.</summary>
    private async void OnDrop(object? sender, DragEventArgs e)
    {
        if (DataContext is not DocumentsViewModel vm || e.DataTransfer.TryGetFiles() is not { } files) return;
        var paths = files.Select(f => f.TryGetLocalPath()).OfType<string>().ToList();
        if (paths.Count == 0) return;
        e.Handled = true;
        await vm.AddDocumentsAsync(null, paths);
    }
}
