/*
 * Builds, in code rather than markup, the item templates for the documents view: a two-column help
 * row, a horizontal wrapping panel for tags, toggle-button tag chips, and plain text blocks bound
 * to Label, Header or Hint. Each template is a static field created once and shared by every view
 * instance. The data-template lambdas ignore the parent and the item, building a fresh control
 * tree each time. Each tree binds by property name to whatever item becomes its DataContext.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

public partial class DocumentsView : UserControl
{
    private static readonly FuncDataTemplate<object> HelpRowTemplate = new((_, _) => BuildHelpRow());

    /// <summary>
    /// Used as an items-panel template; the nullable Panel return matches the delegate FuncTemplate
    /// expects.
    /// </summary>
    private static readonly FuncTemplate<Panel?> TagPanelTemplate = new(BuildTagPanel);

    private static readonly FuncDataTemplate<object> TagChipTemplate = new((_, _) => BuildTagChip());

    private static readonly FuncDataTemplate<object> LabelTemplate = new((_, _) => BuildTextBlock("Label"));

    private static readonly FuncDataTemplate<object> HeaderTemplate = new((_, _) => BuildTextBlock("Header"));

    private static readonly FuncDataTemplate<object> HintTemplate = new((_, _) => BuildTextBlock("Hint"));

    private static Grid BuildHelpRow()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(0, GridUnitType.Auto),
                new ColumnDefinition(1, GridUnitType.Star)
            },
            ColumnSpacing = 10
        };
        grid.Classes.Add("doc-help-row");

        var example = new TextBlock();
        grid.Children.Add(example);
        Grid.SetColumn(example, 0);
        example.Classes.Add("doc-help-example");
        example.Bind(TextBlock.TextProperty, new Binding("Example"));

        var description = new TextBlock();
        grid.Children.Add(description);
        Grid.SetColumn(description, 1);
        description.Classes.Add("doc-help-desc");
        description.Bind(TextBlock.TextProperty, new Binding("Description"));
        description.TextWrapping = TextWrapping.Wrap;

        return grid;
    }

    private static Panel? BuildTagPanel()
    {
        var panel = new WrapPanel();
        // Written at Template priority rather than as a local value, so a local value can still
        // override the orientation.
        panel.SetValue(WrapPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
        return panel;
    }

    private static ToggleButton BuildTagChip()
    {
        var chip = new ToggleButton();
        chip.Classes.Add("filter-toggle");
        chip.Classes.Add("doc-tag-chip");
        // Two-way, so toggling the chip writes back to the item's IsOn, not just the button
        // state.
        chip.Bind(ToggleButton.IsCheckedProperty, new Binding("IsOn") { Mode = BindingMode.TwoWay });

        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5
        };
        chip.Content = content;

        var dot = new Ellipse();
        // Children are added dot, name, count, which fixes their left-to-right order with 5 units
        // between them.
        content.Children.Add(dot);
        dot.Classes.Add("doc-tag-dot");
        // The tag's Color goes through TagColorToBrushConverter to become the dot's fill brush.
        dot.Bind(Shape.FillProperty, new Binding("Color") { Converter = TagColorToBrushConverter.Instance });

        var name = new TextBlock();
        content.Children.Add(name);
        name.Bind(TextBlock.TextProperty, new Binding("Name"));

        var count = new TextBlock();
        content.Children.Add(count);
        count.Classes.Add("doc-tag-count");
        count.Bind(TextBlock.TextProperty, new Binding("Count"));

        return chip;
    }

    /// <summary>
    /// Shared by the Label, Header and Hint templates; path names the item property whose value is
    /// shown.
    /// </summary>
    private static TextBlock BuildTextBlock(string path)
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding(path));
        return textBlock;
    }
}
