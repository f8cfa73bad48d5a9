/*
 * Builds a borderless, wrapping multi-line text box whose text is two-way bound to the data
 * context's Remarks and whose enabled state follows IsEditable.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

partial class ServiceReportPanel : global::Avalonia.Controls.UserControl
{
    private static TextBox BuildNotesTextBox()
    {
        var result = new TextBox();
        // TwoWay mode writes the user's edits back to Remarks instead of only displaying it.
        result.Bind(TextBox.TextProperty, new Binding("Remarks") { Mode = BindingMode.TwoWay });
        result.Bind(InputElement.IsEnabledProperty, new Binding("IsEditable"));
        result.TextWrapping = TextWrapping.Wrap;
        result.AcceptsReturn = true;
        // Enter inserts line breaks, but Tab moves focus rather than inserting a tab character.
        result.AcceptsTab = false;
        result.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
        result.Background = new ImmutableSolidColorBrush(16777215u);
        // Stretch lets the box fill whatever height its parent gives it.
        result.VerticalAlignment = VerticalAlignment.Stretch;
        result.Padding = new Thickness(8.0, 4.0, 8.0, 4.0);
        return result;
    }
}
