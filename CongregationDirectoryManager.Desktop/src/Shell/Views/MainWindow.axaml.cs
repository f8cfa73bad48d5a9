/*
 * Builds the status bar's chip list in code: each item becomes a small text block whose label and
 * value runs bind to the item's Label and Value, and the chips sit in a horizontal row 16 apart.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        // Runs first because StatusChips is created by the loaded markup.
        InitializeComponent();
        // The status bar's chips: one row of "label value" texts.
        StatusChips.ItemsPanel = new FuncTemplate<Panel?>(BuildRowPanel);
        StatusChips.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildChip());
    }

    private static StackPanel BuildRowPanel()
    {
        return new StackPanel { Orientation = Orientation.Horizontal, Spacing = 16 };
    }

    private static TextBlock BuildChip()
    {
        var chip = new TextBlock { FontSize = 12 };
        // Bound to the resource rather than read once, so the brush follows theme changes.
        chip.Bind(TextBlock.ForegroundProperty, chip.GetResourceObservable("SystemControlForegroundBaseMediumBrush"));

        var labelRun = new global::Avalonia.Controls.Documents.Run();
        labelRun.Bind(global::Avalonia.Controls.Documents.Run.TextProperty, new global::Avalonia.Data.Binding("Label"));
        chip.Inlines!.Add(labelRun);
        // Three space inlines separate the label run from the value run.
        chip.Inlines.Add(" ");
        chip.Inlines.Add(new global::Avalonia.Controls.Documents.Run { Text = " " });
        chip.Inlines.Add(" ");

        var valueRun = new global::Avalonia.Controls.Documents.Run();
        valueRun.Bind(global::Avalonia.Controls.Documents.Run.TextProperty, new global::Avalonia.Data.Binding("Value"));
        chip.Inlines.Add(valueRun);
        return chip;
    }
}
