/*
 * Code-behind for a tree control that expands or collapses a tree item when the left button is
 * pressed on its header.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using CongregationDirectoryManager.Core.Features.Documents.Application;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

public partial class DocumentTreeView : UserControl
{
    public DocumentTreeView()
    {
        InitializeComponent();
    }

    private void OnNodeHeaderPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
        var ctrl = sender as Control;
        // Walks up the visual tree from the pressed header to find its owning item.
        var item = ctrl?.FindAncestorOfType<TreeViewItem>();
        if (item is null) return;
        // SetCurrentValue flips expansion without replacing any binding on IsExpanded.
        item.SetCurrentValue(TreeViewItem.IsExpandedProperty, !item.IsExpanded);
        e.Handled = true;
    }
}
