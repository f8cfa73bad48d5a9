/*
 * Builds the pioneer analysis screen entirely in code: a header, a toolbar and a body stacked in a
 * DockPanel, with every changing value bound by path to the inherited DataContext rather than read
 * directly. The toolbar handles month navigation, the forward-looking badge, the ended-record
 * toggle and paging settings. The body shows either the table or an empty message, switched by
 * HasRows. Table rows come from Paged.PageItems and are drawn by a typed row template, and the
 * column headers send sort keys to SortCommand.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Desktop.Behaviors;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Features.Reports.PioneerAnalysis.Views;

public partial class PioneerAnalysisView : UserControl
{
    /// <summary>
    /// Only the control tree is created here; bindings stay unresolved until a DataContext reaches
    /// the view.
    /// </summary>
    public PioneerAnalysisView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Header and toolbar are docked to the top in that order, and the body is added last without a
    /// dock so the DockPanel's last child fills the remaining space.
    /// </summary>
    private void InitializeComponent()
    {
        var root = new DockPanel();

        var header = new PageHeader
        {
            Title = Strings.PioneerAnalysis,
            Description = Strings.PioneerAnalysisDescription,
        };
        DockPanel.SetDock(header, Dock.Top);
        root.Children.Add(header);

        root.Children.Add(BuildToolbar());
        root.Children.Add(BuildBody());

        Content = root;
    }

    /// <summary>
    /// Static because it touches no instance state; its bindings resolve through the DataContext
    /// the toolbar inherits once it is placed in the tree.
    /// </summary>
    private static Border BuildToolbar()
    {
        var toolbar = new Border
        {
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(16, 12, 16, 12),
        };
        DockPanel.SetDock(toolbar, Dock.Top);
        // A resource observable is used instead of a fixed brush so the divider follows the
        // resource lookup, including theme changes, once the border is attached.
        toolbar.Bind(Border.BorderBrushProperty, toolbar.GetResourceObservable("App.DividerBrush"));

        // Three Auto columns hug the picker, hint and badge, and the star column takes the slack,
        // so the right-aligned checkbox inside it pushes the paging controls to the far right.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto,*,Auto"),
            VerticalAlignment = VerticalAlignment.Center,
        };

        var monthPicker = new MonthPicker();
        Grid.SetColumn(monthPicker, 0);
        monthPicker.Bind(MonthPicker.MonthTextProperty, new Binding("SelectedMonthDisplay"));
        monthPicker.Bind(MonthPicker.PreviousCommandProperty, new Binding("PreviousMonthCommand"));
        monthPicker.Bind(MonthPicker.NextCommandProperty, new Binding("NextMonthCommand"));
        // The CanGo flags let the view model stop navigation at the ends of its allowed month
        // range.
        monthPicker.Bind(MonthPicker.CanGoPreviousProperty, new Binding("CanGoPreviousMonth"));
        monthPicker.Bind(MonthPicker.CanGoNextProperty, new Binding("CanGoNextMonth"));
        ToolTip.SetTip(monthPicker, Strings.PioneerAnalysisMonthTooltip);
        grid.Children.Add(monthPicker);

        var summary = new TextBlock
        {
            Margin = new Thickness(14, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 12,
        };
        Grid.SetColumn(summary, 1);
        summary.Bind(TextBlock.TextProperty, new Binding("WindowHint"));
        summary.Bind(TextBlock.ForegroundProperty, summary.GetResourceObservable("SystemControlForegroundBaseMediumHighBrush"));
        grid.Children.Add(summary);

        var forwardBadge = new Border { Margin = new Thickness(12, 0, 0, 0) };
        forwardBadge.Classes.Add("pa-forward-badge");
        Grid.SetColumn(forwardBadge, 2);
        // The badge takes no layout space unless IsForwardLooking is true.
        forwardBadge.Bind(Visual.IsVisibleProperty, new Binding("IsForwardLooking"));
        ToolTip.SetTip(forwardBadge, Strings.PioneerAnalysisForwardBadgeTooltip);
        var badgeContent = new StackPanel();
        badgeContent.Children.Add(CreateIcon(AppIcon.Forward));
        badgeContent.Children.Add(new TextBlock { Text = Strings.PioneerAnalysisForwardBadge });
        forwardBadge.Child = badgeContent;
        grid.Children.Add(forwardBadge);

        var showEnded = new CheckBox
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(14, 0, 16, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(showEnded, 3);
        // IsChecked binds two-way by default, so toggling the box writes ShowEnded back to the
        // view model, while the label text comes from ShowEndedLabel.
        showEnded.Bind(ToggleButton.IsCheckedProperty, new Binding("ShowEnded"));
        showEnded.Bind(ContentControl.ContentProperty, new Binding("ShowEndedLabel"));
        ToolTip.SetTip(showEnded, Strings.PioneerAnalysisShowEndedTooltip);
        grid.Children.Add(showEnded);

        var paging = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 8,
        };
        Grid.SetColumn(paging, 4);
        ToolTip.SetTip(paging, Strings.PioneerAnalysisPagingTooltip);

        var pagingEnabled = new CheckBox { Content = Strings.Paging };
        pagingEnabled.Bind(ToggleButton.IsCheckedProperty, new Binding("PagingEnabled"));
        paging.Children.Add(pagingEnabled);

        var perPage = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 12,
            Text = Strings.PerPage,
        };
        perPage.Bind(TextBlock.ForegroundProperty, perPage.GetResourceObservable("SystemControlForegroundBaseMediumBrush"));
        paging.Children.Add(perPage);

        // The control keeps the page size between 1 and 200 whatever the user types or steps to.
        var pageSize = new NumericUpDown
        {
            Width = 96,
            Minimum = 1,
            Maximum = 200,
            Increment = 1,
        };
        pageSize.Bind(NumericUpDown.ValueProperty, new Binding("PageSize"));
        // Binding IsEnabled to PagingEnabled means the size can only be edited while paging is
        // switched on, though the value stays bound.
        pageSize.Bind(InputElement.IsEnabledProperty, new Binding("PagingEnabled"));
        paging.Children.Add(pageSize);
        grid.Children.Add(paging);

        var status = new TextBlock { FontSize = 12 };
        status.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        status.Bind(TextBlock.ForegroundProperty, status.GetResourceObservable("SystemControlForegroundBaseMediumBrush"));

        // The status line sits under the control row with 8 pixels of spacing, so it spans the
        // full toolbar width instead of claiming a grid column.
        var content = new StackPanel { Spacing = 8 };
        content.Children.Add(grid);
        content.Children.Add(status);
        toolbar.Child = content;
        return toolbar;
    }

    /// <summary>
    /// The table and the empty message share the single cell of the body grid; HasRows and its
    /// negation ensure only one of them is visible at a time.
    /// </summary>
    private Grid BuildBody()
    {
        var body = new Grid();

        var table = new DockPanel();
        table.Bind(Visual.IsVisibleProperty, new Binding("HasRows"));

        // Column 0 gets no header element, so its 32-pixel width is left blank in the header row.
        var columns = new Grid { ColumnDefinitions = new ColumnDefinitions("32,*,110,72,76,92,84,180,150") };
        columns.Classes.Add("data-list-header");
        DockPanel.SetDock(columns, Dock.Top);
        columns.Children.Add(BuildSortHeader(1, Strings.ColumnFullName, "Name", "NameSortIcon", false));
        columns.Children.Add(BuildSortHeader(2, Strings.ColumnGroup, "Group", "GroupSortIcon", false));
        // Only Name, Group, Hours, Metric and Status can be sorted; Credited, the trailing
        // forecast and Flags are plain labels.
        columns.Children.Add(BuildSortHeader(3, Strings.ColumnHours, "Hours", "HoursSortIcon", true));

        var credited = new TextBlock
        {
            Text = Strings.PioneerAnalysisColumnCredited,
            TextAlignment = TextAlignment.Right,
        };
        Grid.SetColumn(credited, 4);
        columns.Children.Add(credited);

        columns.Children.Add(BuildSortHeader(5, Strings.PioneerAnalysisMetricAvg, "Metric", "MetricSortIcon", true));

        var forecast = new TextBlock
        {
            Margin = new Thickness(0, 0, 16, 0),
            Text = Strings.PioneerAnalysisTrailingForecast,
            TextAlignment = TextAlignment.Right,
        };
        // The 16-pixel right margin keeps the right-aligned forecast text clear of the Status
        // header that follows.
        Grid.SetColumn(forecast, 6);
        columns.Children.Add(forecast);

        columns.Children.Add(BuildSortHeader(7, Strings.ColumnStatus, "Status", "StatusSortIcon", false));

        var flags = new TextBlock { Text = Strings.PioneerAnalysisColumnFlags };
        Grid.SetColumn(flags, 8);
        columns.Children.Add(flags);
        table.Children.Add(columns);

        var pager = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        pager.Classes.Add("gm-pager");
        DockPanel.SetDock(pager, Dock.Bottom);
        // The pager binds through the Paged object and appears only when there is more than one
        // page.
        pager.Bind(Visual.IsVisibleProperty, new Binding("Paged.HasMultiplePages"));

        var previousPage = new Button { Content = CreateIcon(AppIcon.ChevronLeft) };
        previousPage.Classes.Add("gm-pager-btn");
        ToolTip.SetTip(previousPage, Strings.PreviousPage);
        previousPage.Bind(Button.CommandProperty, new Binding("Paged.PreviousPageCommand"));
        pager.Children.Add(previousPage);

        var pageInfo = new TextBlock();
        pageInfo.Classes.Add("gm-pager-info");
        pageInfo.Bind(TextBlock.TextProperty, new Binding("Paged.PageInfo"));
        pager.Children.Add(pageInfo);

        var nextPage = new Button { Content = CreateIcon(AppIcon.ChevronRight) };
        nextPage.Classes.Add("gm-pager-btn");
        ToolTip.SetTip(nextPage, Strings.NextPage);
        nextPage.Bind(Button.CommandProperty, new Binding("Paged.NextPageCommand"));
        pager.Children.Add(nextPage);
        table.Children.Add(pager);

        // Horizontal scrolling is disabled so the list is held to the view width and the star
        // column absorbs any size change.
        var scroller = new ScrollViewer
        {
            ClipToBounds = true,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
        };
        var list = new ListBox { SelectionMode = SelectionMode.Single };
        list.Classes.Add("pa-table");
        // Only the current page's items are shown, so paging and row sorting are decided by the
        // view model, not the ListBox.
        list.Bind(ItemsControl.ItemsSourceProperty, new Binding("Paged.PageItems"));
        list.Bind(RowDoubleTapBehavior.CommandProperty, new Binding("OpenRowCommand"));
        // The template matches only PioneerAnalysisRowViewModel items and builds a fresh control
        // tree for each item it realizes.
        list.ItemTemplate = new FuncDataTemplate<PioneerAnalysisRowViewModel>((_, _) => BuildRowTemplate());
        scroller.Content = list;
        table.Children.Add(scroller);
        body.Children.Add(table);

        var empty = new TextBlock
        {
            Text = Strings.PioneerAnalysisEmpty,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 40, 0, 40),
            FontSize = 15,
            FontStyle = FontStyle.Italic,
        };
        empty.Bind(TextBlock.ForegroundProperty, empty.GetResourceObservable("SystemControlForegroundBaseMediumBrush"));
        empty.Bind(Visual.IsVisibleProperty, new Binding("!HasRows"));
        body.Children.Add(empty);

        return body;
    }

    /// <summary>
    /// For example, BuildSortHeader(3, ..., "Hours", "HoursSortIcon", true) places a right-aligned
    /// button in column 3 that sends "Hours" to SortCommand. Its arrow shows whatever icon
    /// HoursSortIcon currently holds, so the view model controls each column's arrow separately.
    /// </summary>
    private static Button BuildSortHeader(int column, string text, string sortKey, string sortIconPath, bool alignRight)
    {
        var button = new Button { CommandParameter = sortKey };
        button.Classes.Add("sort-header");
        if (alignRight)
            button.HorizontalContentAlignment = HorizontalAlignment.Right;
        Grid.SetColumn(button, column);
        button.Bind(Button.CommandProperty, new Binding("SortCommand"));

        var arrow = new FluentIcon();
        arrow.Classes.Add("sort-arrow");
        arrow.Classes.Add("icon-12");
        arrow.Bind(FluentIcon.IconProperty, new Binding(sortIconPath));

        var content = new StackPanel { Orientation = Orientation.Horizontal };
        content.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
        content.Children.Add(arrow);
        button.Content = content;
        return button;
    }

    /// <summary>
    /// Gives a fixed, unbound icon the shared icon-12 style class so badge and pager icons match
    /// the sort arrows in size.
    /// </summary>
    private static FluentIcon CreateIcon(AppIcon icon)
    {
        var fluentIcon = new FluentIcon { Icon = icon };
        fluentIcon.Classes.Add("icon-12");
        return fluentIcon;
    }
}
