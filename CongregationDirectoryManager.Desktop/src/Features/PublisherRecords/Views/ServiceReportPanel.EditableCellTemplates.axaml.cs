/*
 * Builds the shared cell templates for the service report grid, in the manner of the panel's other
 * templates. The editable templates all call one factory that stacks a two-way bound text box and
 * a dash placeholder in a single Panel. The two controls take their visibility from the same
 * property, negated for the dash, so the editor or the dash shows depending on that property. The
 * auto-notes template builds a read-only text cell instead.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class ServiceReportPanel : UserControl
{
    /// <summary>
    /// Each template call builds new controls and ignores its arguments, so the bindings resolve
    /// against the data context the cell inherits.
    /// </summary>
    internal static readonly IDataTemplate OtherServiceHoursCellTemplate =
        new FuncDataTemplate<object>((_, _) => CreateEditableCell(
            "OtherActivityHours",
            "InnaSluzbaEditable",
            Strings.OtherServiceHoursTooltip,
            null,
            Strings.OutsidePioneerPeriodTooltip));

    internal static readonly IDataTemplate OtherServiceDescriptionCellTemplate =
        new FuncDataTemplate<object>((_, _) => CreateEditableCell(
            "OtherActivityDescription",
            "InnaSluzbaEditable",
            Strings.OtherServiceDescriptionTooltip,
            Strings.OtherServiceDescriptionWatermark,
            Strings.OutsidePioneerPeriodTooltip));

    /// <summary>
    /// Illness and vacation cells pass null for both the placeholder and the dash tooltip, so their
    /// dash shows with no tooltip.
    /// </summary>
    internal static readonly IDataTemplate IllnessDaysCellTemplate =
        new FuncDataTemplate<object>((_, _) => CreateEditableCell(
            "IllnessDaysText",
            "ChorobaApplicable",
            Strings.IllnessDaysTooltip,
            null,
            null));

    internal static readonly IDataTemplate VacationDaysCellTemplate =
        new FuncDataTemplate<object>((_, _) => CreateEditableCell(
            "VacationDaysText",
            "UrlopApplicable",
            Strings.VacationDaysTooltip,
            null,
            null));

    internal static readonly IDataTemplate AutoNotesCellTemplate =
        new FuncDataTemplate<object>((_, _) => CreateAutoNotesCell());

    private static Panel CreateEditableCell(
        string valuePath,
        string visibilityPath,
        string tooltip,
        string? placeholder,
        string? dashTooltip)
    {
        var panel = new Panel();

        var textBox = new TextBox();
        panel.Children.Add(textBox);
        // TwoWay writes each edit back to the row property named by valuePath.
        textBox.Bind(TextBox.TextProperty, new Binding(valuePath) { Mode = BindingMode.TwoWay });
        textBox.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
        // With no border and a transparent background, the editor blends into the grid cell.
        textBox.BorderThickness = new Thickness(0);
        textBox.Background = Brushes.Transparent;
        textBox.VerticalAlignment = VerticalAlignment.Center;
        textBox.Padding = new Thickness(8, 4, 8, 4);
        if (placeholder != null)
        {
            textBox.Watermark = placeholder;
        }
        ToolTip.SetTip(textBox, tooltip);

        var dash = new TextBlock();
        panel.Children.Add(dash);
        dash.Classes.Add("cell-dash");
        dash.Text = "—";
        // The "!" prefix negates the text box's visibility source, so the dash appears only while
        // the editor is hidden and fills the same Panel space.
        dash.Bind(Visual.IsVisibleProperty, new Binding("!" + visibilityPath));
        if (dashTooltip != null)
        {
            ToolTip.SetTip(dash, dashTooltip);
        }

        return panel;
    }

    /// <summary>
    /// Read-only, so the AutoComment text binds one-way and cannot be edited in the grid.
    /// </summary>
    private static TextBlock CreateAutoNotesCell()
    {
        var text = new TextBlock();
        text.Classes.Add("auto-note");
        text.Bind(TextBlock.TextProperty, new Binding("AutoComment"));
        text.VerticalAlignment = VerticalAlignment.Center;
        text.Padding = new Thickness(8, 4, 8, 4);
        ToolTip.SetTip(text, Strings.AutoNotesTooltip);
        return text;
    }
}
