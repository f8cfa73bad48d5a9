/*
 * Builds the service report panel in code: a header showing the selected publisher and the year's
 * hours total, above a DataGrid bound to SelectedRow.EditableMonths. Each grid column pairs a
 * header with a cell template, and every template builds new controls per cell, which bind by
 * string paths to that row's month item. TextCell and ParticipationCell produce the editable
 * cells, while ParticipationCell assembles three Segment buttons that share one command and differ
 * only in their enum value. Paths are plain strings, so a renamed view-model property breaks its
 * binding only at runtime.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Converters;
using CongregationDirectoryManager.Desktop.Controls;
namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;
public partial class ServiceReportPanel : UserControl
{
    /// <summary>
    /// Chip lists use a WrapPanel, so chips that do not fit on one line flow onto the next.
    /// </summary>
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

    /// <summary>
    /// Shows the item's DisplayText property rather than its ToString form.
    /// </summary>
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
        // The whole month cell carries the row's RowReadOnlyTooltip text.
        month.Bind(ToolTip.TipProperty, new Binding("RowReadOnlyTooltip"));

        var name = new TextBlock();
        name.Classes.Add("month-name");
        // Adds the "before-start" class only while IsBeforeStart is true.
        name.BindClass("before-start", new Binding("IsBeforeServiceStart"), null);
        name.Bind(TextBlock.TextProperty, new Binding("MonthName"));
        month.Children.Add(name);

        // The lock icon is visible only while the row's IsOutsideService is true.
        var lockIcon = new FluentIcon { Icon = AppIcon.Lock };
        lockIcon.Classes.Add("month-lock");
        lockIcon.Classes.Add("icon-12");
        lockIcon.Bind(Visual.IsVisibleProperty, new Binding("IsOutsideService"));
        month.Children.Add(lockIcon);
        return month;
    });

    /// <summary>
    /// The InitializeComponent below builds the whole tree and assigns Content, so it must run
    /// before anything reads Content.
    /// </summary>
    public ServiceReportPanel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The selected publisher's twelve months of the active year, one row each, every field
    /// saving itself as it is edited; the year's hours total sits above the grid.
    /// </summary>
    private void InitializeComponent()
    {
        var title = new TextBlock { Classes = { "card-title" } };
        title.Bind(TextBlock.TextProperty, new Binding("SelectedRow.Display"));
        var total = new TextBlock { Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        total.Bind(TextBlock.TextProperty, new Binding("SelectedRow.Publisher.Details.TotalHours")
        {
            StringFormat = Core.Localization.Strings.ColumnHours + ": {0}",
            TargetNullValue = "",
        });
        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(12, 8, 12, 8),
            Children = { title, total },
        };
        DockPanel.SetDock(header, Dock.Top);

        var grid = new DataGrid
        {
            AutoGenerateColumns = false,
            CanUserSortColumns = false,
            CanUserReorderColumns = false,
            HeadersVisibility = DataGridHeadersVisibility.Column,
        };
        grid.Bind(DataGrid.ItemsSourceProperty, new Binding("SelectedRow.EditableMonths"));
        grid.Columns.Add(Column(Core.Localization.Strings.MonthLabel, MonthTemplate));
        grid.Columns.Add(Column(Core.Localization.Strings.ColumnService, new FuncDataTemplate<object>((_, _) => ParticipationCell())));
        grid.Columns.Add(Column(Core.Localization.Strings.BibleStudiesLabel, TextCell("BibleStudies", "IsEditable")));
        grid.Columns.Add(Column(Core.Localization.Strings.ColumnAuxiliaryPioneerAbbrev, new FuncDataTemplate<object>((_, _) =>
        {
            var box = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
            box.Bind(Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("AuxiliaryPioneer") { Mode = BindingMode.TwoWay });
            box.Bind(Visual.IsVisibleProperty, new Binding("PpVisible"));
            return box;
        })));
        grid.Columns.Add(Column(Core.Localization.Strings.ColumnHours, TextCell("HoursText", "HoursEditable")));
        grid.Columns.Add(Column(Core.Localization.Strings.OtherServiceHoursTooltip, OtherServiceHoursCellTemplate));
        grid.Columns.Add(Column(Core.Localization.Strings.OtherServiceDescriptionTooltip, OtherServiceDescriptionCellTemplate));
        grid.Columns.Add(Column(Core.Localization.Strings.IllnessDaysTooltip, IllnessDaysCellTemplate));
        grid.Columns.Add(Column(Core.Localization.Strings.VacationDaysTooltip, VacationDaysCellTemplate));
        grid.Columns.Add(Column(Core.Localization.Strings.ColumnRemarks, new FuncDataTemplate<object>((_, _) => BuildNotesTextBox())));
        grid.Columns.Add(Column(Core.Localization.Strings.AutoNotesTooltip, AutoNotesCellTemplate));

        Content = new DockPanel { Children = { header, grid } };
    }

    /// <summary>
    /// Each DataGridTemplateColumn instantiates its cell template once per row.
    /// </summary>
    private static DataGridTemplateColumn Column(string header, IDataTemplate cell) =>
        new() { Header = header, CellTemplate = cell };

    /// <summary>
    /// Each call returns a new template. For example, TextCell("HoursText", "HoursEditable") writes
    /// edits back to HoursText and disables the box while HoursEditable is false.
    /// </summary>
    private static FuncDataTemplate<object> TextCell(string valuePath, string enabledPath) => new((_, _) =>
    {
        var box = new TextBox { BorderThickness = new Thickness(0), Background = Brushes.Transparent, Padding = new Thickness(8, 4, 8, 4) };
        box.Bind(TextBox.TextProperty, new Binding(valuePath) { Mode = BindingMode.TwoWay });
        box.Bind(InputElement.IsEnabledProperty, new Binding(enabledPath));
        return box;
    });

    /// <summary>
    /// The participation strip: no data, participated, not submitted; the segment matching the
    /// month's value carries the "active" class and a click sets that value.
    /// </summary>
    private static Border ParticipationCell()
    {
        var strip = new StackPanel { Orientation = Orientation.Horizontal };
        strip.Children.Add(Segment(ServiceParticipation.Absent, new TextBlock { Text = "—" }, Core.Localization.Strings.NoDataTooltip));
        strip.Children.Add(Segment(ServiceParticipation.Participated, new FluentIcon { Icon = AppIcon.Participated }, Core.Localization.Strings.ParticipatedTooltip));
        // Kept in a variable so the extra "notSubmitted" style class can be added before it joins
        // the strip.
        var notSubmitted = Segment(ServiceParticipation.NotSubmitted, new FluentIcon { Icon = AppIcon.NotSubmitted }, Core.Localization.Strings.NotSubmittedTooltip);
        notSubmitted.Classes.Add("notSubmitted");
        strip.Children.Add(notSubmitted);
        var border = new Border { Classes = { "service-toggle" }, Child = strip };
        // Binding IsEnabled on the border disables all three segments together whenever IsEditable
        // is false.
        border.Bind(InputElement.IsEnabledProperty, new Binding("IsEditable"));
        return border;
    }

    private static Button Segment(ServiceParticipation value, Control content, string tooltip)
    {
        // The CommandParameter and the converter parameter below must be the same value. For
        // example, when Participation equals Participated, only that segment's converter returns
        // true, so only that segment gets "active", and clicking it sends Participated.
        var button = new Button { Classes = { "service-segment" }, Content = content, CommandParameter = value };
        button.BindClass("active", new Binding("Participation") { Converter = EnumToBoolConverter.Instance, ConverterParameter = value }, null);
        // Every segment binds the same SetParticipationCommand on the row and is told apart only
        // by its CommandParameter.
        button.Bind(Button.CommandProperty, new Binding("SetParticipationCommand"));
        ToolTip.SetTip(button, tooltip);
        return button;
    }
}
