/*
 * Builds the collapsible card for one imported monthly report file entirely in code, with every
 * value taken through bindings to whatever DataContext the returned card inherits. The header
 * holds a toggle button (caret, document icon, file name, count), service-year and month inputs,
 * and a ready/blocked badge. Below it, a details panel shows the validation hints, a column header
 * row and one row per item of VisibleRows, each built by BuildReportRow. The builder keeps no
 * state, so all card state lives in the bound view model.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

/// <summary>
/// MonthlyReport file card: header with service year and month selection,
/// status badge, validation hints and the report rows.
/// </summary>
public partial class MonthlyReportImportView : UserControl
{
    /// <summary>
    /// Each call creates a new control tree, so every file card gets its own controls.
    /// </summary>
    private static Control BuildFileCard()
    {
        var card = new Border();
        card.Classes.Add("mri-filesec");
        // A leading "!" in a binding path negates the value, so the "blocked" class is on while
        // IsReady is false.
        card.BindClass("blocked", new Binding("!IsReady"), null);

        var body = new StackPanel { Spacing = 0 };
        card.Child = body;

        var head = new Border();
        head.Classes.Add("mri-filesec-head");
        body.Children.Add(head);

        var headGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto,Auto,Auto,*,Auto"),
            VerticalAlignment = VerticalAlignment.Center,
        };
        head.Child = headGrid;

        var toggle = new Button();
        Grid.SetColumn(toggle, 0);
        toggle.Classes.Add("contact-toggle");
        // The toggle only runs ToggleCommand. Whether the details are shown depends on the
        // !Collapsed binding further down.
        toggle.Bind(Button.CommandProperty, new Binding("ToggleCommand"));
        ToolTip.SetTip(toggle, Strings.ExpandCollapseTooltip);
        headGrid.Children.Add(toggle);

        var toggleContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        toggle.Content = toggleContent;

        var caret = new FluentIcon();
        caret.Classes.Add("contact-caret");
        caret.Classes.Add("icon-12");
        // The caret glyph is bound to CaretIcon, unlike the fixed document icon next to it, so the
        // view model decides which glyph is shown.
        caret.Bind(FluentIcon.IconProperty, new Binding("CaretIcon"));
        toggleContent.Children.Add(caret);

        toggleContent.Children.Add(new FluentIcon { Icon = AppIcon.Document });

        var fileName = new TextBlock();
        fileName.Classes.Add("contact-filesec-name");
        fileName.Bind(TextBlock.TextProperty, new Binding("FileName"));
        toggleContent.Children.Add(fileName);

        var summary = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        summary.Classes.Add("contact-summary");
        summary.Bind(TextBlock.TextProperty, new Binding("CountLabel"));
        toggleContent.Children.Add(summary);

        var yearLabel = new TextBlock
        {
            Margin = new Thickness(18, 0, 6, 0),
            Text = Strings.ActiveServiceYearLabel,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(yearLabel, 1);
        yearLabel.Classes.Add("mri-label");
        headGrid.Children.Add(yearLabel);

        var yearInput = new TextBox();
        Grid.SetColumn(yearInput, 2);
        yearInput.Classes.Add("mr-year-input");
        // TwoWay sends typed text back to YearText. Validation comes back through YearValid, which
        // drives the error hint in the details panel.
        yearInput.Bind(TextBox.TextProperty, new Binding("YearText") { Mode = BindingMode.TwoWay });
        AutomationProperties.SetName(yearInput, Strings.ActiveServiceYearAutomationName);
        headGrid.Children.Add(yearInput);

        var monthLabel = new TextBlock
        {
            Margin = new Thickness(12, 0, 6, 0),
            Text = Strings.MonthLabel,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(monthLabel, 3);
        monthLabel.Classes.Add("mri-label");
        headGrid.Children.Add(monthLabel);

        var monthInput = new ComboBox { PlaceholderText = Strings.SelectMonthPlaceholder };
        Grid.SetColumn(monthInput, 4);
        monthInput.Classes.Add("mr-month-input");
        monthInput.Bind(ItemsControl.ItemsSourceProperty, new Binding("Months"));
        // SelectedIndex is a position in the Months list. A value of -1 leaves nothing selected,
        // so the placeholder text shows.
        monthInput.Bind(ComboBox.SelectedIndexProperty, new Binding("SelectedMonthIndex") { Mode = BindingMode.TwoWay });
        AutomationProperties.SetName(monthInput, Strings.MonthAutomationName);
        headGrid.Children.Add(monthInput);

        var badge = new Border();
        Grid.SetColumn(badge, 6);
        badge.Classes.Add("contact-badge");
        // "matched" and "ambiguous" are bound to IsReady and its negation, so exactly one of these
        // two classes is on at any time.
        badge.BindClass("matched", new Binding("IsReady"), null);
        badge.BindClass("ambiguous", new Binding("!IsReady"), null);
        headGrid.Children.Add(badge);

        // A plain Panel stacks both texts in the same space. Their opposite IsVisible bindings
        // leave only one of them visible, either the fixed ready text or BlockedLabel.
        var badgeContent = new Panel();
        badge.Child = badgeContent;

        var readyText = new TextBlock { Text = Strings.ReadyBadge };
        readyText.Bind(Visual.IsVisibleProperty, new Binding("IsReady"));
        badgeContent.Children.Add(readyText);

        var statusText = new TextBlock();
        statusText.Bind(TextBlock.TextProperty, new Binding("BlockedLabel"));
        statusText.Bind(Visual.IsVisibleProperty, new Binding("!IsReady"));
        badgeContent.Children.Add(statusText);

        var details = new StackPanel { Spacing = 0 };
        // Only the details are hidden when Collapsed is true. The header with its inputs and badge
        // stays visible.
        details.Bind(Visual.IsVisibleProperty, new Binding("!Collapsed"));
        body.Children.Add(details);

        var yearError = new Border();
        yearError.Classes.Add("mr-filemeta");
        // The year error shows whenever YearValid is false, independently of the detection warning
        // below, so both hints can appear together.
        yearError.Bind(Visual.IsVisibleProperty, new Binding("!YearValid"));
        var yearErrorText = new TextBlock { Text = Strings.ValidServiceYearError };
        yearErrorText.Classes.Add("mri-hint");
        yearErrorText.Classes.Add("danger");
        yearError.Child = yearErrorText;
        details.Children.Add(yearError);

        var detectWarning = new Border();
        detectWarning.Classes.Add("mr-filemeta");
        detectWarning.Bind(Visual.IsVisibleProperty, new Binding("ShowCorrectionHint"));
        var detectWarningText = new TextBlock { Text = Strings.YearMonthNotDetectedWarning };
        detectWarningText.Classes.Add("mri-hint");
        detectWarningText.Classes.Add("warning");
        detectWarning.Child = detectWarningText;
        details.Children.Add(detectWarning);

        var headerRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("30,*,52,62,46,62,62,120,62,62,160,34"),
        };
        headerRow.Classes.Add("mri-row");
        details.Children.Add(headerRow);

        // The local function captures headerRow. The left flag adds the "left" class, which is
        // used here for the three text columns: publisher, other-activity description and remarks.
        void AddHeader(int column, string text, bool left)
        {
            var header = new TextBlock { Text = text };
            Grid.SetColumn(header, column);
            header.Classes.Add("mri-th");
            if (left)
            {
                header.Classes.Add("left");
            }

            headerRow.Children.Add(header);
        }

        AddHeader(1, Strings.MrColPublisher, true);
        AddHeader(2, Strings.MrColParticipated, false);
        AddHeader(3, Strings.MrColStudies, false);
        AddHeader(4, Strings.MrColAux, false);
        AddHeader(5, Strings.MrColHours, false);
        AddHeader(6, Strings.MrColOtherActivity, false);
        AddHeader(7, Strings.MrColOtherActivityDescription, true);
        AddHeader(8, Strings.MrColIllness, false);
        AddHeader(9, Strings.MrColVacation, false);
        AddHeader(10, Strings.MrColRemarks, true);

        var rows = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<MonthlyReportRowViewModel>((_, _) => BuildReportRow()),
        };
        // Rows come from VisibleRows, not from a full row list, so the bound view model controls
        // which rows appear.
        rows.Bind(ItemsControl.ItemsSourceProperty, new Binding("VisibleRows"));
        details.Children.Add(rows);

        return card;
    }
}
