/*
 * Builds the Avalonia controls that the import page's lists use as item templates, entirely in
 * code. Each builder returns a fresh control whose content and style classes come from bindings to
 * the properties of the item it is shown with. The sections panel and the section template
 * delegate to the page's shared panel and file card builders. The report row lays its cells out on
 * a grid that lines up with the file card's header grid. The failure template stacks a file name
 * above the reason its write failed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

/// <summary>
/// The item templates the page builds its lists with: the file sections (a spaced stack of file
/// cards), one report row, and one write failure.
/// </summary>
public partial class MonthlyReportImportView
{
    /// <summary>
    /// Gives the sections list the panel built by TemplateContent.BuildPanel, passing null for its
    /// argument.
    /// </summary>
    private static Panel? BuildSectionsItemsPanel() => (Panel)TemplateContent.BuildPanel(null!);

    /// <summary>
    /// Each file section is shown as a file card, so the card builder is the whole section
    /// template.
    /// </summary>
    private static Control BuildSectionTemplate() => BuildFileCard();

    /// <summary>
    /// Binds to an item's Name and Reason, and the two style classes separate the file name from
    /// the failure text.
    /// </summary>
    private static Control BuildFailureTemplate()
    {
        var item = new StackPanel();
        item.Classes.Add("wizard-fail-item");
        var name = new TextBlock();
        name.Classes.Add("wizard-fail-file");
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        item.Children.Add(name);
        var reason = new TextBlock();
        reason.Classes.Add("wizard-fail-reason");
        reason.Bind(TextBlock.TextProperty, new Binding("Reason"));
        item.Children.Add(reason);
        return item;
    }

    /// <summary>One row under the file card's header; the columns match the header grid.</summary>
    private static Control BuildReportRow()
    {
        // Twelve columns, numbered 0 to 11. Any change to these widths must also be made in the
        // header grid, or the cells drift out from under their headings. No child is placed in
        // columns 6 to 9, so those widths only keep the later columns aligned.
        var row = new Grid { ColumnDefinitions = new ColumnDefinitions("30,*,52,62,46,62,62,120,62,62,160,34") };
        row.Classes.Add("mri-row");
        // BindClass adds "skipped" while IsSkipped is true and removes it when it turns false, so
        // the styles can dim a skipped row.
        row.BindClass("skipped", new Binding("IsSkipped"), null);

        // The dot stays in column 0 because it never sets a column. Its "ready" and "blocked"
        // classes follow IsReady and IsBlocked independently.
        var dot = new Ellipse();
        dot.Classes.Add("mri-dot");
        dot.BindClass("ready", new Binding("IsReady"), null);
        dot.BindClass("blocked", new Binding("IsBlocked"), null);
        row.Children.Add(dot);

        // Sits in column 1, the star column, so it takes whatever width the fixed columns leave
        // free. The placeholder shows until an action is chosen.
        var publisher = new ComboBox { Margin = new Thickness(0, 0, 8, 0), PlaceholderText = Strings.SelectPublisherRowHint };
        Grid.SetColumn(publisher, 1);
        publisher.Classes.Add("mri-cell");
        publisher.Bind(ItemsControl.ItemsSourceProperty, new Binding("ActionOptions"));
        // Two-way binding sends the user's choice back to SelectedAction, and any change made by
        // the row's model shows up here.
        publisher.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedAction") { Mode = BindingMode.TwoWay });
        row.Children.Add(publisher);

        // Adds one centred, read-only text cell bound to path. If warnPath is given, the cell also
        // gets the "cell-warn" class while that property is true.
        void Cell(int column, string path, string? warnPath = null)
        {
            var text = new TextBlock { HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center };
            Grid.SetColumn(text, column);
            text.Bind(TextBlock.TextProperty, new Binding(path));
            if (warnPath is not null)
                text.BindClass("cell-warn", new Binding(warnPath), null);
            row.Children.Add(text);
        }

        Cell(2, "Participated");
        // Bible studies and hours are the only cells that can be flagged, through StudiesWarn and
        // HoursWarn.
        Cell(3, "BibleStudies", "StudiesWarn");
        Cell(4, "AuxiliaryPioneer");
        Cell(5, "Hours", "HoursWarn");
        // Remarks sits in the wide column 10, after the columns that are left empty.
        Cell(10, "Remarks");

        // The values the import refuses: the row still imports its other values.
        var issueButton = new Button { Content = new FluentIcon { Icon = AppIcon.WarningTriangle } };
        // The last, narrow column holds the warning button.
        Grid.SetColumn(issueButton, 11);
        issueButton.Classes.Add("mri-issue-btn");
        // The button appears only when HasWarnings is true, and its tooltip shows IssueSummary.
        // Rows without warnings keep the column empty.
        issueButton.Bind(Visual.IsVisibleProperty, new Binding("HasWarnings"));
        issueButton.Bind(ToolTip.TipProperty, new Binding("IssueSummary"));
        row.Children.Add(issueButton);
        return row;
    }
}
