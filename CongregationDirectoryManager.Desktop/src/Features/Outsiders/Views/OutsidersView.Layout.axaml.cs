/*
 * Builds the Outsiders page's whole visual tree in code. InitializeLayout registers the card and
 * cell templates as resources, then docks a page header and a toolbar above a body that holds two
 * alternative views, cards and table. Both views bind to the same Rows and SelectedRow on the data
 * context, so switching views keeps the current selection. Each view hides itself through its own
 * IsVisible binding to IsCardsView or IsTableView. The cards view pairs a master list with a
 * detail pane whose DataContext is the selected row; the table view is a DataGrid with a name
 * column followed by five columns for each contact period.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using Microsoft.Extensions.DependencyInjection;
using System;
using AppStrings = CongregationDirectoryManager.Core.Localization.Strings;

namespace CongregationDirectoryManager.Desktop.Features.Outsiders.Views;

public partial class OutsidersView : UserControl
{
    /// <summary>
    /// Registers the template resources before any view is built, because BuildDetail looks up
    /// OutsiderPeriodCardTemplate with an `as` cast that yields null when the key is absent. In
    /// that case both period cards would render without a template. The keys passed to
    /// CreatePeriodCellTemplate in AddPeriodColumns match the names registered here. A second call
    /// would add the same keys again.
    /// </summary>
    private void InitializeLayout()
    {
        Resources.Add("OutsiderPillTemplate", CreatePeriodTemplate());
        Resources.Add("OutsiderPeriodCardTemplate", CreateOutsiderPeriodCardTemplate());
        Resources.Add("OutGridResponsibleCell", CreateOutGridResponsibleCell());
        Resources.Add("OutGridResultCell", CreateOutGridResultCell());
        Resources.Add("OutGridDateCell", CreateOutGridDateCell());
        Resources.Add("OutGridNotesCell", CreateOutGridNotesCell());
        Resources.Add("OutGridDeadlineCell", CreateOutGridDeadlineCell());

        var header = new PageHeader { Title = AppStrings.Outsiders };
        DockPanel.SetDock(header, Dock.Top);
        header.Bind(PageHeader.DescriptionProperty, new Binding("HeaderDescription"));

        // Both views share one Panel cell and overlap there; their visibility bindings leave only
        // one of them shown at a time.
        var body = new Panel();
        body.Children.Add(BuildCardsView());
        body.Children.Add(BuildTableView());

        // DockPanel order matters: header and toolbar are both docked to the top in the order they
        // are added, and the body is added last so it fills the remaining space.
        var dock = new DockPanel();
        dock.Children.Add(header);
        dock.Children.Add(BuildToolbar());
        dock.Children.Add(body);

        var root = new Grid();
        root.Children.Add(dock);
        Content = root;
    }

    /// <summary>
    /// Creates the top toolbar: an add button, a deadlines flyout button, the cards/table segmented
    /// switch and two summary texts bound to the view model.
    /// </summary>
    private Border BuildToolbar()
    {
        var addButton = new Button
        {
            Content = CreateIconLabel(AppIcon.PersonAdd, AppStrings.OutsidersAddPerson)
        };
        addButton.Bind(Button.CommandProperty, new Binding("AddPersonCommand"));
        ToolTip.SetTip(addButton, AppStrings.OutsidersAddPersonTooltip);

        // The flyout content is built once, here, and is reused every time the button opens it.
        var deadlinesButton = new Button
        {
            Flyout = new Flyout { Content = BuildDeadlinesFlyoutContent() },
            Content = CreateIconLabel(AppIcon.Calendar, AppStrings.OutsidersPeriodDeadlines)
        };
        ToolTip.SetTip(deadlinesButton, AppStrings.OutsidersPeriodDeadlinesTooltip);

        // Both radios sit in the same StackPanel without a GroupName, so checking one unchecks the
        // other. The two-way bindings push both changes back to IsCardsView and IsTableView.
        var cardsRadio = new RadioButton { Content = AppStrings.OutsidersViewCards };
        cardsRadio.Classes.Add("filter-segment");
        cardsRadio.Bind(ToggleButton.IsCheckedProperty, new Binding("IsCardsView") { Mode = BindingMode.TwoWay });
        ToolTip.SetTip(cardsRadio, AppStrings.OutsidersViewCardsTooltip);

        var tableRadio = new RadioButton { Content = AppStrings.OutsidersViewTable };
        tableRadio.Classes.Add("filter-segment");
        tableRadio.Bind(ToggleButton.IsCheckedProperty, new Binding("IsTableView") { Mode = BindingMode.TwoWay });
        ToolTip.SetTip(tableRadio, AppStrings.OutsidersViewTableTooltip);

        var segments = new StackPanel { Orientation = Orientation.Horizontal };
        segments.Children.Add(cardsRadio);
        segments.Children.Add(tableRadio);

        var segmented = new Border { VerticalAlignment = VerticalAlignment.Center, Child = segments };
        segmented.Classes.Add("filter-segmented");

        var summaryHint = new TextBlock();
        summaryHint.Classes.Add("out-toolbar-hint");
        summaryHint.Classes.Add("first");
        summaryHint.Bind(TextBlock.TextProperty, new Binding("ToolbarSummary"));

        var deadlineHint = new TextBlock();
        deadlineHint.Classes.Add("out-toolbar-hint");
        // The format puts a separator in front of the bound text, so a summary of "X" is shown as
        // " · X" right after the first hint.
        deadlineHint.Bind(TextBlock.TextProperty, new Binding("ToolbarDeadlineSummary") { StringFormat = " · {0}" });

        var items = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        items.Children.Add(addButton);
        items.Children.Add(deadlinesButton);
        items.Children.Add(segmented);
        items.Children.Add(summaryHint);
        items.Children.Add(deadlineHint);

        var toolbar = new Border { Child = items };
        DockPanel.SetDock(toolbar, Dock.Top);
        toolbar.Classes.Add("out-toolbar");
        return toolbar;
    }

    /// <summary>
    /// Builds the flyout form: two date pickers for the period deadlines, an override checkbox and
    /// an apply button. Every input is two-way bound, and the button triggers
    /// ApplyDeadlinesToAllCommand.
    /// </summary>
    private static StackPanel BuildDeadlinesFlyoutContent()
    {
        var title = new TextBlock
        {
            Text = AppStrings.OutsidersDeadlineForEachPeriod,
            FontWeight = FontWeight.SemiBold
        };

        var hint = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Text = AppStrings.OutsidersDeadlineFlyoutHint
        };
        hint.Classes.Add("cd-field-hint");

        // The 2x2 grid puts the labels in column 0 (Auto width) and the pickers in column 1 (star
        // width); rows 0 and 1 hold period 1 and period 2.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            RowSpacing = 8,
            ColumnSpacing = 10
        };
        grid.Children.Add(CreateDeadlineLabel(AppStrings.OutsidersPeriod1Colon, 0));
        grid.Children.Add(CreateDeadlinePicker("Period1Deadline", 0));
        grid.Children.Add(CreateDeadlineLabel(AppStrings.OutsidersPeriod2Colon, 1));
        grid.Children.Add(CreateDeadlinePicker("Period2Deadline", 1));

        var overrideBox = new CheckBox { Content = AppStrings.OutsidersOverrideManualDeadlines };
        overrideBox.Bind(ToggleButton.IsCheckedProperty, new Binding("OverrideManualDeadlines") { Mode = BindingMode.TwoWay });

        var applyButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Content = AppStrings.OutsidersApplyToAll
        };
        applyButton.Classes.Add("accent");
        applyButton.Bind(Button.CommandProperty, new Binding("ApplyDeadlinesToAllCommand"));

        // The fixed width keeps the wrapping hint from stretching the flyout.
        var panel = new StackPanel { Spacing = 10, Width = 280 };
        panel.Children.Add(title);
        panel.Children.Add(hint);
        panel.Children.Add(grid);
        panel.Children.Add(overrideBox);
        panel.Children.Add(applyButton);
        return panel;
    }

    /// <summary>
    /// Places a label in column 0 of the given grid row, vertically centred to line up with the
    /// picker beside it.
    /// </summary>
    private static TextBlock CreateDeadlineLabel(string text, int row)
    {
        var label = new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetRow(label, row);
        Grid.SetColumn(label, 0);
        return label;
    }

    /// <summary>
    /// Creates a date picker in column 1 of the given row, two-way bound to the given view-model
    /// path. It shows a two-digit day, a two-digit month and a four-digit year, separated by dots.
    /// </summary>
    private static CalendarDatePicker CreateDeadlinePicker(string path, int row)
    {
        var picker = new CalendarDatePicker
        {
            SelectedDateFormat = CalendarDatePickerFormat.Custom,
            CustomDateFormatString = "dd.MM.yyyy"
        };
        Grid.SetRow(picker, row);
        Grid.SetColumn(picker, 1);
        picker.Bind(CalendarDatePicker.SelectedDateProperty, new Binding(path) { Mode = BindingMode.TwoWay });
        return picker;
    }

    /// <summary>
    /// Orientation is left at its default here; any other arrangement of icon and text comes from
    /// styles that match the "icon-label" class.
    /// </summary>
    private static StackPanel CreateIconLabel(AppIcon icon, string text)
    {
        var label = new StackPanel();
        label.Classes.Add("icon-label");
        label.Children.Add(new FluentIcon { Icon = icon });
        label.Children.Add(new TextBlock { Text = text });
        return label;
    }

    /// <summary>
    /// The control factories below are called once by each view and return a new instance every
    /// time, since one control cannot have two parents. Because both copies bind the same
    /// properties, text typed into one view's search box also appears in the other's.
    /// </summary>
    private static TextBox CreateSearchBox()
    {
        var search = new TextBox { Watermark = AppStrings.SearchSurnamePlaceholder };
        search.Classes.Add("search");
        search.Bind(TextBox.TextProperty, new Binding("SearchText") { Mode = BindingMode.TwoWay });
        return search;
    }

    private static ToggleButton CreateFilterToggle(string content, string path, string tooltip)
    {
        var toggle = new ToggleButton { Content = content };
        toggle.Classes.Add("filter-toggle");
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(path) { Mode = BindingMode.TwoWay });
        ToolTip.SetTip(toggle, tooltip);
        return toggle;
    }

    /// <summary>
    /// Adds four toggles, each two-way bound to its own boolean. How the flags combine into the
    /// shown Rows is decided by the view model, not here.
    /// </summary>
    private static WrapPanel CreateFilterToggles()
    {
        var panel = new WrapPanel { Orientation = Orientation.Horizontal };
        panel.Children.Add(CreateFilterToggle(AppStrings.OutsidersFilterTodo, "FilterTodo", AppStrings.OutsidersFilterTodoTooltip));
        panel.Children.Add(CreateFilterToggle(AppStrings.OutsidersFilterSucceeded, "FilterSucceeded", AppStrings.OutsidersFilterSucceededTooltip));
        panel.Children.Add(CreateFilterToggle(AppStrings.OutsidersFilterFailed, "FilterFailed", AppStrings.OutsidersFilterFailedTooltip));
        panel.Children.Add(CreateFilterToggle(AppStrings.OutsidersFilterOverdue, "FilterOverdue", AppStrings.OutsidersFilterOverdueTooltip));
        return panel;
    }

    private static TextBlock CreateCountText()
    {
        var count = new TextBlock();
        count.Classes.Add("out-count");
        count.Bind(TextBlock.TextProperty, new Binding("CountText"));
        return count;
    }

    /// <summary>
    /// Docked to the top so it sits above the list or grid that fills the rest of the dock; while
    /// IsEmpty is false it is hidden and takes no space.
    /// </summary>
    private static StackPanel CreateNoPeopleState()
    {
        var panel = new StackPanel();
        DockPanel.SetDock(panel, Dock.Top);
        panel.Classes.Add("out-empty");
        panel.Bind(Visual.IsVisibleProperty, new Binding("IsEmpty"));
        panel.Children.Add(new TextBlock { Text = AppStrings.OutsidersEmptyNoPeople });
        return panel;
    }

    /// <summary>
    /// Shown while HasNoMatches is true; its button runs ClearFiltersCommand to reset the search
    /// and filters.
    /// </summary>
    private static StackPanel CreateNoMatchState()
    {
        var clearButton = new Button { Content = AppStrings.OutsidersClearFilters };
        clearButton.Classes.Add("sm");
        clearButton.Bind(Button.CommandProperty, new Binding("ClearFiltersCommand"));

        var panel = new StackPanel();
        DockPanel.SetDock(panel, Dock.Top);
        panel.Classes.Add("out-empty");
        panel.Bind(Visual.IsVisibleProperty, new Binding("HasNoMatches"));
        panel.Children.Add(new TextBlock { Text = AppStrings.OutsidersEmptyNoMatch });
        panel.Children.Add(clearButton);
        return panel;
    }

    /// <summary>
    /// Builds the cards view. A fixed 320-wide master column holds the search, filters, count and
    /// list, and the detail pane fills the rest of the width.
    /// </summary>
    private Grid BuildCardsView()
    {
        var headItems = new StackPanel { Spacing = 8 };
        headItems.Children.Add(CreateSearchBox());
        headItems.Children.Add(CreateFilterToggles());
        headItems.Children.Add(CreateCountText());

        var head = new Border { Child = headItems };
        DockPanel.SetDock(head, Dock.Top);
        head.Classes.Add("out-master-head");

        var list = new ListBox();
        list.Classes.Add("out-list");
        list.Bind(ItemsControl.ItemsSourceProperty, new Binding("Rows"));
        // The two-way SelectedRow binding is what feeds the detail pane and keeps the selection in
        // step with the table view.
        list.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedRow") { Mode = BindingMode.TwoWay });
        list.ItemTemplate = CreateOutsiderListItemTemplate();

        var listDock = new DockPanel();
        listDock.Children.Add(CreateNoPeopleState());
        listDock.Children.Add(CreateNoMatchState());
        // Added last, so the list takes whatever height the visible empty-state panels leave.
        listDock.Children.Add(list);

        var listBorder = new Border { Child = listDock };
        listBorder.Classes.Add("out-master-list");

        var master = new DockPanel();
        Grid.SetColumn(master, 0);
        master.Children.Add(head);
        master.Children.Add(listBorder);

        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("320,*") };
        grid.Bind(Visual.IsVisibleProperty, new Binding("IsCardsView"));
        grid.Children.Add(master);
        grid.Children.Add(BuildDetail());
        return grid;
    }

    /// <summary>
    /// Builds the right-hand pane. It shows a hint when no row is selected and, otherwise, a
    /// scrollable summary with action buttons and two period cards for the selected row.
    /// </summary>
    private Panel BuildDetail()
    {
        var selectHint = new TextBlock { Text = AppStrings.OutsidersSelectPersonHint };
        selectHint.Classes.Add("out-detail-hint");
        // The hint and the scroll viewer use opposite null checks on SelectedRow, so exactly one
        // of them is visible at any time.
        selectHint.Bind(Visual.IsVisibleProperty, new Binding("SelectedRow") { Converter = ObjectConverters.IsNull });

        var name = new TextBlock();
        name.Classes.Add("out-summary-name");
        name.Bind(TextBlock.TextProperty, new Binding("FullName"));

        var line = new TextBlock();
        line.Classes.Add("out-summary-line");
        line.Bind(TextBlock.TextProperty, new Binding("SummaryLine"));

        var contact = new TextBlock();
        contact.Classes.Add("out-summary-contact");
        // The "!" path negates HasContact, so the "is-empty" class is applied only when the row
        // has no contact.
        contact.BindClass("is-empty", new Binding("!HasContact"), null!);
        contact.Bind(TextBlock.TextProperty, new Binding("ContactText"));

        var info = new StackPanel();
        Grid.SetColumn(info, 0);
        info.Children.Add(name);
        info.Children.Add(line);
        info.Children.Add(contact);

        var documentsText = new TextBlock();
        // Inside this pane the DataContext is the selected row, so labels and commands that live
        // on the page's view model are reached through CreateViewModelBinding.
        documentsText.Bind(TextBlock.TextProperty, CreateViewModelBinding("OpenDocumentsLabel"));

        var documentsLabel = new StackPanel();
        documentsLabel.Classes.Add("icon-label");
        documentsLabel.Children.Add(new FluentIcon { Icon = AppIcon.Document });
        documentsLabel.Children.Add(documentsText);

        var documentsButton = new Button { Content = documentsLabel };
        documentsButton.Bind(Button.CommandProperty, CreateViewModelBinding("OpenDocumentsCommand"));
        ToolTip.SetTip(documentsButton, AppStrings.DocumentsOpenForOutsiderTooltip);

        var editButton = new Button
        {
            Content = CreateIconLabel(AppIcon.Edit, AppStrings.OutsidersEditPerson)
        };
        editButton.Bind(Button.CommandProperty, CreateViewModelBinding("EditPersonCommand"));

        var deleteButton = new Button
        {
            Content = CreateIconLabel(AppIcon.Delete, AppStrings.OutsidersDeletePerson)
        };
        deleteButton.Classes.Add("danger");
        deleteButton.Bind(Button.CommandProperty, CreateViewModelBinding("DeletePersonCommand"));

        var actions = new StackPanel();
        Grid.SetColumn(actions, 1);
        actions.Classes.Add("out-summary-actions");
        actions.Children.Add(documentsButton);
        actions.Children.Add(editButton);
        actions.Children.Add(deleteButton);

        var summaryGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        summaryGrid.Children.Add(info);
        summaryGrid.Children.Add(actions);

        var summary = new Border { Child = summaryGrid };
        summary.Classes.Add("out-summary");

        var sectionTitle = new TextBlock();
        sectionTitle.Classes.Add("cd-section-label");
        sectionTitle.Classes.Add("out-section-title");
        sectionTitle.Bind(TextBlock.TextProperty, new Binding("PeriodsTitle"));

        // One template instance serves both period cards; each card differs only in whether its
        // content is Period1 or Period2.
        var periodCardTemplate = Resources["OutsiderPeriodCardTemplate"] as IDataTemplate;

        var period1 = new ContentControl();
        Grid.SetColumn(period1, 0);
        period1.Bind(ContentControl.ContentProperty, new Binding("Period1"));
        period1.ContentTemplate = periodCardTemplate;

        var period2 = new ContentControl();
        Grid.SetColumn(period2, 1);
        period2.Bind(ContentControl.ContentProperty, new Binding("Period2"));
        period2.ContentTemplate = periodCardTemplate;

        var periods = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 16
        };
        periods.Children.Add(period1);
        periods.Children.Add(period2);

        var details = new StackPanel { Margin = new Thickness(20, 16, 20, 24) };
        // Rebinding DataContext makes every plain binding below (FullName, SummaryLine,
        // PeriodsTitle, Period1 and so on) resolve against the selected row.
        details.Bind(DataContextProperty, new Binding("SelectedRow"));
        details.Children.Add(summary);
        details.Children.Add(sectionTitle);
        details.Children.Add(periods);

        var scroll = new ScrollViewer();
        scroll.Bind(Visual.IsVisibleProperty, new Binding("SelectedRow") { Converter = ObjectConverters.IsNotNull });
        scroll.Content = details;

        var panel = new Panel();
        Grid.SetColumn(panel, 1);
        panel.Children.Add(selectHint);
        panel.Children.Add(scroll);
        return panel;
    }

    /// <summary>
    /// Climbs to the nearest ancestor UserControl and reads from its DataContext. For example,
    /// "EditPersonCommand" becomes the path "DataContext.EditPersonCommand". A UserControl nested
    /// between the pane and this page would be found first.
    /// </summary>
    private static Binding CreateViewModelBinding(string path) =>
        new Binding($"DataContext.{path}")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        };

    /// <summary>
    /// Builds the table view: a filter bar above a DataGrid that shares Rows and SelectedRow with
    /// the cards view.
    /// </summary>
    private DockPanel BuildTableView()
    {
        var search = CreateSearchBox();
        Grid.SetColumn(search, 0);
        search.VerticalAlignment = VerticalAlignment.Center;

        var filters = CreateFilterToggles();
        Grid.SetColumn(filters, 1);
        filters.VerticalAlignment = VerticalAlignment.Center;

        var count = CreateCountText();
        Grid.SetColumn(count, 2);
        count.VerticalAlignment = VerticalAlignment.Center;

        // The search box gets a fixed 240 width, the filter toggles take the remaining space, and
        // the count sizes to its text.
        var barGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("240,*,Auto"),
            ColumnSpacing = 12
        };
        barGrid.Children.Add(search);
        barGrid.Children.Add(filters);
        barGrid.Children.Add(count);

        var bar = new Border { Child = barGrid };
        DockPanel.SetDock(bar, Dock.Top);
        bar.Classes.Add("out-grid-bar");

        // Sorting and column reordering are switched off. FrozenColumnCount = 1 keeps the name
        // column in place while the period columns scroll sideways.
        var grid = new DataGrid
        {
            AutoGenerateColumns = false,
            CanUserSortColumns = false,
            CanUserResizeColumns = true,
            CanUserReorderColumns = false,
            IsReadOnly = false,
            HeadersVisibility = DataGridHeadersVisibility.Column,
            SelectionMode = DataGridSelectionMode.Single,
            FrozenColumnCount = 1
        };
        grid.Classes.Add("out-grid");
        grid.Bind(DataGrid.ItemsSourceProperty, new Binding("Rows"));
        grid.Bind(DataGrid.SelectedItemProperty, new Binding("SelectedRow") { Mode = BindingMode.TwoWay });

        grid.Columns.Add(new DataGridTemplateColumn
        {
            Width = new DataGridLength(240),
            Header = AppStrings.OutsidersColumnName,
            CellTemplate = CreateNameCellTemplate()
        });
        // Each call appends five columns, which gives 11 columns in total. The fixed widths add up
        // to 240 + 2 × (180 + 124 + 150 + 220 + 110) = 1808 before any user resizing.
        AddPeriodColumns(grid, ContactWindow.Period1, AppStrings.OutsidersPeriod1);
        AddPeriodColumns(grid, ContactWindow.Period2, AppStrings.OutsidersPeriod2);

        var dock = new DockPanel();
        // The bar and the empty-state panels are docked to the top in this order, and the grid is
        // added last so it fills the rest.
        dock.Bind(Visual.IsVisibleProperty, new Binding("IsTableView"));
        dock.Children.Add(bar);
        dock.Children.Add(CreateNoPeopleState());
        dock.Children.Add(CreateNoMatchState());
        dock.Children.Add(grid);
        return dock;
    }

    /// <summary>
    /// Appends one period's five columns in a fixed order: responsible, result, date, notes,
    /// deadline. Each cell template is built from the period number and the key of a registered
    /// cell resource.
    /// </summary>
    private void AddPeriodColumns(DataGrid grid, int period, string groupTitle)
    {
        var group = new TextBlock { Text = groupTitle };
        group.Classes.Add("out-grid-group");

        // Only the first column of each period carries the group title stacked above its own
        // header, so the period name appears once at the start of its group.
        var responsibleHeader = new StackPanel();
        responsibleHeader.Children.Add(group);
        responsibleHeader.Children.Add(new TextBlock { Text = AppStrings.OutsidersColumnResponsible });

        grid.Columns.Add(new DataGridTemplateColumn
        {
            Width = new DataGridLength(180),
            Header = responsibleHeader,
            CellTemplate = CreatePeriodCellTemplate(period, "OutGridResponsibleCell")
        });
        grid.Columns.Add(new DataGridTemplateColumn
        {
            Width = new DataGridLength(124),
            Header = AppStrings.OutsidersColumnResult,
            CellTemplate = CreatePeriodCellTemplate(period, "OutGridResultCell")
        });
        grid.Columns.Add(new DataGridTemplateColumn
        {
            Width = new DataGridLength(150),
            Header = AppStrings.OutsidersColumnDate,
            CellTemplate = CreatePeriodCellTemplate(period, "OutGridDateCell")
        });
        grid.Columns.Add(new DataGridTemplateColumn
        {
            Width = new DataGridLength(220),
            Header = AppStrings.OutsidersColumnNotes,
            CellTemplate = CreatePeriodCellTemplate(period, "OutGridNotesCell")
        });
        grid.Columns.Add(new DataGridTemplateColumn
        {
            Width = new DataGridLength(110),
            Header = AppStrings.OutsidersColumnDeadline,
            CellTemplate = CreatePeriodCellTemplate(period, "OutGridDeadlineCell")
        });
    }
}
