using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;
public partial class ServiceReportPanel : UserControl
{
    internal static readonly FuncTemplate<Panel?> ChipsPanelTemplate = new(() => new WrapPanel());

    internal static readonly FuncDataTemplate<object> ChipTemplate = new((_, _) =>
    {
        // Right and bottom margins only, so wrapped chips get gaps between them.
        var chip = new Border { Margin = new Thickness(0, 0, 6, 6) };
        chip.Classes.Add("chip");
        var text = new TextBlock();
        // An empty binding path binds to the item itself, so each chip shows the item's text form.
        text.Bind(TextBlock.TextProperty, new Binding());
        chip.Child = text;
        return chip;
    });

    internal static readonly FuncDataTemplate<object> DisplayTextTemplate = new((_, _) =>
    {
        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding("DisplayText"));
        return text;
    });

    internal static readonly FuncDataTemplate<object> MonthTemplate = new((_, _) =>
    {
        // Transparent background makes the gaps between name and icon hit-testable, so the tooltip
        // shows anywhere on the month cell.
        var month = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            Background = Brushes.Transparent,
            VerticalAlignment = VerticalAlignment.Center
        };
        month.Bind(ToolTip.TipProperty, new Binding("ToolTipText"));

        var name = new TextBlock();
        name.Classes.Add("month-name");
        // Adds the "before-start" class only while IsBeforeStart is true.
        name.BindClass("before-start", new Binding("IsBeforeStart"), null);
        name.Bind(TextBlock.TextProperty, new Binding("MonthName"));
        month.Children.Add(name);

        var lockIcon = new FluentIcon { Icon = AppIcon.Lock };
        lockIcon.Classes.Add("month-lock");
        lockIcon.Classes.Add("icon-12");
        lockIcon.Bind(Visual.IsVisibleProperty, new Binding("IsBeforeStart"));
        month.Children.Add(lockIcon);
        return month;
    });

    public ServiceReportPanel()
    {
        InitializeComponent();
    }
}
