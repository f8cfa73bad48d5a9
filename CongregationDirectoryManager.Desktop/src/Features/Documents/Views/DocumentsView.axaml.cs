using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

/// <summary>
/// Documents hub layout: toolbar, status banners, the processing queue strip,
/// the collapsible master pane with search and filters, and the detail pane.
/// </summary>
public partial class DocumentsView : UserControl
{
    /// <summary>
    /// Builds the view's visual tree and wires its bindings to the view model.
    /// </summary>
    private void InitializeComponent()
    {
        var toolbar = new Border
        {
            [DockPanel.DockProperty] = Dock.Top,
            Classes = { "doc-toolbar" },
            [!IsVisibleProperty] = new Binding("IsAvailable"),
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8d,
                Children =
                {
                    new Button
                    {
                        [!Button.CommandProperty] = new Binding("AddDocumentCommand"),
                        Content = new StackPanel
                        {
                            Classes = { "icon-label" },
                            Children =
                            {
                                new FluentIcon { Icon = AppIcon.Add },
                                new TextBlock { Text = Strings.DocumentsAddDocument },
                            },
                        },
                    },
                    new Button
                    {
                        [!Button.CommandProperty] = new Binding("ScanCommand"),
                        [!IsVisibleProperty] = new Binding("IsScannerAvailable"),
                        [ToolTip.TipProperty] = Strings.DocumentsScanTooltip,
                        Content = new StackPanel
                        {
                            Classes = { "icon-label" },
                            Children =
                            {
                                new FluentIcon { Icon = AppIcon.Scan },
                                new TextBlock { Text = Strings.DocumentsScan },
                            },
                        },
                    },
                    new ToggleButton
                    {
                        Classes = { "filter-toggle" },
                        [!ToggleButton.IsCheckedProperty] = new Binding("ShowDeleted") { Mode = BindingMode.TwoWay },
                        [ToolTip.TipProperty] = Strings.DocumentsShowDeletedTooltip,
                        Content = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Spacing = 5d,
                            Children =
                            {
                                new FluentIcon { Classes = { "icon-12" }, Icon = AppIcon.Delete },
                                new TextBlock { [!TextBlock.TextProperty] = new Binding("ShowDeletedLabel") },
                            },
                        },
                    },
                },
            },
        };

        var banners = new StackPanel
        {
            [DockPanel.DockProperty] = Dock.Top,
            Classes = { "doc-banners" },
            [!IsVisibleProperty] = new Binding("IsAvailable"),
            Children =
            {
                new Border
                {
                    Classes = { "banner-inactive" },
                    [!IsVisibleProperty] = new Binding("ShowInactiveBanner"),
                    Child = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 12d,
                        Children =
                        {
                            new FluentIcon { Classes = { "banner-icon", "icon-20" }, Icon = AppIcon.Warning },
                            new TextBlock
                            {
                                Classes = { "banner-sub" },
                                [!TextBlock.TextProperty] = new Binding("InactiveBannerText"),
                                TextWrapping = TextWrapping.Wrap,
                            },
                        },
                    },
                },
                new InfoBar
                {
                    [!InfoBar.IsOpenProperty] = new Binding("IsNoticeOpen"),
                    Icon = AppIcon.Info,
                    [!InfoBar.MessageProperty] = new Binding("NoticeMessage"),
                },
            },
        };

        var queueStrip = new Border
        {
            [DockPanel.DockProperty] = Dock.Bottom,
            Classes = { "doc-queue-strip" },
            [!IsVisibleProperty] = new MultiBinding
            {
                Converter = BoolConverters.And,
                Bindings =
                {
                    new Binding("IsQueueActive"),
                    new Binding("IsAvailable"),
                },
            },
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 10d,
                VerticalAlignment = VerticalAlignment.Center,
                Children =
                {
                    new TextBlock
                    {
                        [!TextBlock.TextProperty] = new Binding("QueueStatusText"),
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                    new ProgressBar
                    {
                        Classes = { "doc-queue-progress" },
                        Minimum = 0d,
                        Maximum = 1d,
                        [!RangeBase.ValueProperty] = new Binding("QueueProgress"),
                        [!IsVisibleProperty] = new Binding("IsQueueProcessing"),
                        Width = 160d,
                        Height = 6d,
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                    new Button
                    {
                        Classes = { "link" },
                        [!Button.CommandProperty] = new Binding("CancelCurrentQueueItemCommand"),
                        [!IsVisibleProperty] = new Binding("IsQueueProcessing"),
                        Content = Strings.DocumentQueueCancelCurrent,
                    },
                },
            },
        };

        var rail = new Border
        {
            [Grid.ColumnProperty] = 0,
            Classes = { "doc-master-rail" },
            [!IsVisibleProperty] = new Binding("IsPaneCollapsed"),
            Child = new StackPanel
            {
                Classes = { "doc-master-rail-body" },
                Children =
                {
                    new Button
                    {
                        Classes = { "doc-square", "doc-rail-expand" },
                        [!Button.CommandProperty] = new Binding("ExpandPaneCommand"),
                        [ToolTip.TipProperty] = Strings.DocumentsExpandPaneTooltip,
                        Content = new FluentIcon { Icon = AppIcon.PanelExpand },
                    },
                    new LayoutTransformControl
                    {
                        LayoutTransform = new RotateTransform(-90d),
                        Child = new TextBlock
                        {
                            Classes = { "doc-rail-label" },
                            [!TextBlock.TextProperty] = new Binding("CollapsedPaneLabel"),
                        },
                    },
                },
            },
        };

        var helpButton = new ToggleButton
        {
            [Grid.ColumnProperty] = 1,
            Name = "HelpButton",
            Classes = { "doc-help-btn" },
            [!ToggleButton.IsCheckedProperty] = new Binding("IsSearchHelpOpen") { Mode = BindingMode.TwoWay },
            [ToolTip.TipProperty] = Strings.DocumentsSearchHelpTooltip,
            Content = new FluentIcon { Icon = AppIcon.Question },
        };

        var searchRow = new Panel
        {
            Children =
            {
                new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
                    ColumnSpacing = 6d,
                    Children =
                    {
                        new TextBox
                        {
                            [Grid.ColumnProperty] = 0,
                            Classes = { "search" },
                            [!TextBox.TextProperty] = new Binding("SearchText") { Mode = BindingMode.TwoWay },
                            Watermark = Strings.DocumentsSearchPlaceholder,
                            [ToolTip.TipProperty] = Strings.DocumentsSearchTooltip,
                        },
                        helpButton,
                        new Button
                        {
                            [Grid.ColumnProperty] = 2,
                            Classes = { "doc-square", "doc-pane-collapse" },
                            [!Button.CommandProperty] = new Binding("CollapsePaneCommand"),
                            [ToolTip.TipProperty] = Strings.DocumentsCollapsePaneTooltip,
                            Content = new FluentIcon { Icon = AppIcon.PanelCollapse },
                        },
                    },
                },
                new Popup
                {
                    PlacementTarget = helpButton,
                    Placement = PlacementMode.Bottom,
                    IsLightDismissEnabled = true,
                    [!Popup.IsOpenProperty] = new Binding("IsSearchHelpOpen") { Mode = BindingMode.TwoWay },
                    Child = new Border
                    {
                        Classes = { "doc-help" },
                        Background = Brushes.White, BorderBrush = Brushes.Gray, BorderThickness = new Avalonia.Thickness(1), Padding = new Avalonia.Thickness(10),
                        Child = new StackPanel
                        {
                            Spacing = 6d,
                            Children =
                            {
                                new TextBlock
                                {
                                    Classes = { "doc-help-title" },
                                    Text = Strings.DocumentsSearchHelpTitle,
                                },
                                new ItemsControl
                                {
                                    [!ItemsControl.ItemsSourceProperty] = new Binding("SearchHelpRows"),
                                    ItemTemplate = new FuncDataTemplate<SearchSyntaxHelpRow>((_, _) => BuildHelpRow()),
                                },
                            },
                        },
                    },
                },
            },
        };

        var suggestion = new TextBlock
        {
            Classes = { "doc-suggest" },
            [!IsVisibleProperty] = new Binding("HasSearchSuggestion"),
            [!TextBlock.TextProperty] = new Binding("SearchSuggestionText"),
            TextWrapping = TextWrapping.Wrap,
        };

        var didYouMean = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4d,
            [!IsVisibleProperty] = new Binding("HasDidYouMean"),
            Children =
            {
                new TextBlock
                {
                    Classes = { "doc-suggest" },
                    Text = Strings.DocumentsDidYouMeanLabel,
                    VerticalAlignment = VerticalAlignment.Center,
                },
                new Button
                {
                    Classes = { "link" },
                    [!Button.CommandProperty] = new Binding("ApplyDidYouMeanCommand"),
                    [!ContentControl.ContentProperty] = new Binding("DidYouMeanText"),
                },
            },
        };

        var filtersHead = new Grid
        {
            Classes = { "doc-filters-head" },
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto"),
            Children =
            {
                new TextBlock
                {
                    [Grid.ColumnProperty] = 0,
                    Classes = { "doc-filters-title" },
                    Text = Strings.DocumentsFiltersTitle,
                },
                new Border
                {
                    [Grid.ColumnProperty] = 1,
                    Classes = { "doc-filters-badge" },
                    [!IsVisibleProperty] = new Binding("IsFilterBadgeVisible"),
                    [!ToolTip.TipProperty] = new Binding("ActiveFiltersTooltip"),
                    Child = new TextBlock { [!TextBlock.TextProperty] = new Binding("ActiveFilterCount") },
                },
                new Button
                {
                    [Grid.ColumnProperty] = 3,
                    Classes = { "doc-collapse", "doc-filters-fold" },
                    [!Button.CommandProperty] = new Binding("ToggleFiltersCommand"),
                    [ToolTip.TipProperty] = Strings.DocumentsToggleFiltersTooltip,
                    Content = new FluentIcon
                    {
                        Classes = { "icon-12" },
                        [!FluentIcon.IconProperty] = new Binding("AreFiltersExpanded") { Converter = BoolToChevronConverter.Instance },
                    },
                },
            },
        };

        var filterGrid = new Grid
        {
            Classes = { "doc-filter-grid" },
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto,Auto"),
            [!IsVisibleProperty] = new Binding("AreFiltersExpanded"),
            Children =
            {
                new TextBlock
                {
                    [Grid.RowProperty] = 0,
                    [Grid.ColumnProperty] = 0,
                    Classes = { "doc-filter-label" },
                    Text = Strings.DocumentsFilterTagsLabel,
                    [!IsVisibleProperty] = new Binding("HasTags"),
                },
                new ItemsControl
                {
                    [Grid.RowProperty] = 0,
                    [Grid.ColumnProperty] = 1,
                    [!ItemsControl.ItemsSourceProperty] = new Binding("TagFilters"),
                    [!IsVisibleProperty] = new Binding("HasTags"),
                    ItemsPanel = new FuncTemplate<Panel?>(BuildTagPanel),
                    ItemTemplate = new FuncDataTemplate<TagFilterViewModel>((_, _) => BuildTagChip()),
                },
                new TextBlock
                {
                    [Grid.RowProperty] = 1,
                    [Grid.ColumnProperty] = 0,
                    Classes = { "doc-filter-label" },
                    Text = Strings.DocumentsFilterPersonLabel,
                },
                new Grid
                {
                    [Grid.RowProperty] = 1,
                    [Grid.ColumnProperty] = 1,
                    Classes = { "doc-filter-person" },
                    ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                    Children =
                    {
                        new PersonPickerBox
                        {
                            [Grid.ColumnProperty] = 0,
                            Classes = { "doc-filter-input" },
                            [!AutoCompleteBox.ItemsSourceProperty] = new Binding("People"),
                            [!AutoCompleteBox.SelectedItemProperty] = new Binding("SelectedPerson") { Mode = BindingMode.TwoWay },
                            [!AutoCompleteBox.TextProperty] = new Binding("PersonFilterText") { Mode = BindingMode.TwoWay },
                            Watermark = Strings.DocumentsPersonFilterAny,
                            [ToolTip.TipProperty] = Strings.DocumentsPersonFilterTooltip,
                        },
                        new Button
                        {
                            [Grid.ColumnProperty] = 1,
                            Classes = { "link", "doc-person-clear" },
                            [!IsVisibleProperty] = new Binding("HasPersonFilter"),
                            [!Button.CommandProperty] = new Binding("ClearPersonFilterCommand"),
                            [ToolTip.TipProperty] = Strings.DocumentsPersonFilterClear,
                            Content = new FluentIcon { Icon = AppIcon.Dismiss },
                        },
                    },
                },
                new TextBlock
                {
                    [Grid.RowProperty] = 2,
                    [Grid.ColumnProperty] = 0,
                    Classes = { "doc-filter-label" },
                    Text = Strings.DocumentFacilityFilterLabel,
                    [!IsVisibleProperty] = new Binding("HasFacilities"),
                },
                new ComboBox
                {
                    [Grid.RowProperty] = 2,
                    [Grid.ColumnProperty] = 1,
                    Classes = { "doc-filter-select" },
                    [!ItemsControl.ItemsSourceProperty] = new Binding("FacilityOptions"),
                    [!SelectingItemsControl.SelectedItemProperty] = new Binding("SelectedFacility") { Mode = BindingMode.TwoWay },
                    [!IsVisibleProperty] = new Binding("HasFacilities"),
                    [ToolTip.TipProperty] = Strings.DocumentFacilityFilterTooltip,
                    ItemTemplate = new FuncDataTemplate<LinkTargetOption>((_, _) => BuildTextBlock("DisplayName")),
                },
                new TextBlock
                {
                    [Grid.RowProperty] = 3,
                    [Grid.ColumnProperty] = 0,
                    Classes = { "doc-filter-label" },
                    Text = Strings.DocumentsFilterKindLabel,
                },
                new ComboBox
                {
                    [Grid.RowProperty] = 3,
                    [Grid.ColumnProperty] = 1,
                    Classes = { "doc-filter-select" },
                    [!ItemsControl.ItemsSourceProperty] = new Binding("KindOptions"),
                    [!SelectingItemsControl.SelectedItemProperty] = new Binding("SelectedKind") { Mode = BindingMode.TwoWay },
                    [ToolTip.TipProperty] = Strings.DocumentsKindFilterTooltip,
                    ItemTemplate = new FuncDataTemplate<DocumentKindOption>((_, _) => BuildTextBlock("Label")),
                },
                new TextBlock
                {
                    [Grid.RowProperty] = 4,
                    [Grid.ColumnProperty] = 0,
                    Classes = { "doc-filter-label" },
                    Text = Strings.DocumentsFilterDateLabel,
                },
                new Grid
                {
                    [Grid.RowProperty] = 4,
                    [Grid.ColumnProperty] = 1,
                    Classes = { "doc-filter-dates" },
                    ColumnDefinitions = new ColumnDefinitions("*,Auto,*"),
                    Children =
                    {
                        new CalendarDatePicker
                        {
                            [Grid.ColumnProperty] = 0,
                            Classes = { "doc-filter-date" },
                            [!CalendarDatePicker.SelectedDateProperty] = new Binding("DateFrom") { Mode = BindingMode.TwoWay },
                            SelectedDateFormat = CalendarDatePickerFormat.Custom,
                            CustomDateFormatString = "dd.MM.yyyy",
                            Watermark = Strings.DocumentsFilterDateFromWatermark,
                            [ToolTip.TipProperty] = Strings.DocumentsDateFromTooltip,
                        },
                        new TextBlock
                        {
                            [Grid.ColumnProperty] = 1,
                            Classes = { "doc-filter-sep" },
                            Text = "–",
                        },
                        new CalendarDatePicker
                        {
                            [Grid.ColumnProperty] = 2,
                            Classes = { "doc-filter-date" },
                            [!CalendarDatePicker.SelectedDateProperty] = new Binding("DateTo") { Mode = BindingMode.TwoWay },
                            SelectedDateFormat = CalendarDatePickerFormat.Custom,
                            CustomDateFormatString = "dd.MM.yyyy",
                            Watermark = Strings.DocumentsFilterDateToWatermark,
                            [ToolTip.TipProperty] = Strings.DocumentsDateToTooltip,
                        },
                    },
                },
            },
        };

        var viewRow = new Grid
        {
            Classes = { "doc-view-row" },
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto"),
            Children =
            {
                new Border
                {
                    [Grid.ColumnProperty] = 0,
                    Classes = { "filter-segmented" },
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                        {
                            new RadioButton
                            {
                                Classes = { "filter-segment", "doc-view-segment" },
                                [!ToggleButton.IsCheckedProperty] = new Binding("IsFlatLayout") { Mode = BindingMode.TwoWay },
                                [ToolTip.TipProperty] = Strings.DocumentsLayoutFlatTooltip,
                                Content = new StackPanel
                                {
                                    Orientation = Orientation.Horizontal,
                                    Spacing = 4d,
                                    Children =
                                    {
                                        new FluentIcon { Classes = { "icon-12" }, Icon = AppIcon.List },
                                        new TextBlock { Text = Strings.DocumentsLayoutFlat },
                                    },
                                },
                            },
                            new RadioButton
                            {
                                Classes = { "filter-segment", "doc-view-segment" },
                                [!ToggleButton.IsCheckedProperty] = new Binding("IsTreeLayout") { Mode = BindingMode.TwoWay },
                                [ToolTip.TipProperty] = Strings.DocumentsLayoutTreeTooltip,
                                Content = new StackPanel
                                {
                                    Orientation = Orientation.Horizontal,
                                    Spacing = 4d,
                                    Children =
                                    {
                                        new FluentIcon { Classes = { "icon-12" }, Icon = AppIcon.Tree },
                                        new TextBlock { Text = Strings.DocumentsLayoutTree },
                                    },
                                },
                            },
                        },
                    },
                },
                new TextBlock
                {
                    [Grid.ColumnProperty] = 1,
                    Classes = { "doc-sort-label" },
                    Text = Strings.DocumentsSortLabel,
                },
                new ComboBox
                {
                    [Grid.ColumnProperty] = 2,
                    Classes = { "doc-sort-select" },
                    [!ItemsControl.ItemsSourceProperty] = new Binding("SortOptions"),
                    [!SelectingItemsControl.SelectedItemProperty] = new Binding("SelectedSort") { Mode = BindingMode.TwoWay },
                    [ToolTip.TipProperty] = Strings.DocumentsSortTooltip,
                    ItemTemplate = new FuncDataTemplate<DocumentSortOption>((_, _) => BuildTextBlock("Label")),
                },
                new Button
                {
                    [Grid.ColumnProperty] = 3,
                    Classes = { "doc-square" },
                    [!Button.CommandProperty] = new Binding("ToggleSortDirectionCommand"),
                    [!ToolTip.TipProperty] = new Binding("SortDirectionTooltip"),
                    Content = new FluentIcon { [!FluentIcon.IconProperty] = new Binding("SortDirectionIcon") },
                },
            },
        };

        var countRow = new Grid
        {
            Classes = { "doc-count-row" },
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto,Auto,Auto"),
            Children =
            {
                new TextBlock
                {
                    [Grid.ColumnProperty] = 0,
                    Classes = { "doc-count" },
                    [!TextBlock.TextProperty] = new Binding("ResultCountText"),
                },
                new Button
                {
                    [Grid.ColumnProperty] = 1,
                    Classes = { "link" },
                    [!Button.CommandProperty] = new Binding("ClearFiltersCommand"),
                    Content = Strings.DocumentsClear,
                    [!IsVisibleProperty] = new Binding("HasActiveFilters"),
                },
                new Button
                {
                    [Grid.ColumnProperty] = 3,
                    Classes = { "doc-square" },
                    [!Button.CommandProperty] = new Binding("ExpandAllNodesCommand"),
                    [!IsVisibleProperty] = new Binding("IsTreeLayout"),
                    [ToolTip.TipProperty] = Strings.DocumentsExpandAllNodesTooltip,
                    Content = new FluentIcon { Icon = AppIcon.ExpandAll },
                },
                new Button
                {
                    [Grid.ColumnProperty] = 4,
                    Classes = { "doc-square" },
                    [!Button.CommandProperty] = new Binding("CollapseAllNodesCommand"),
                    [!IsVisibleProperty] = new Binding("IsTreeLayout"),
                    [ToolTip.TipProperty] = Strings.DocumentsCollapseAllNodesTooltip,
                    Content = new FluentIcon { Icon = AppIcon.CollapseAll },
                },
                new ToggleButton
                {
                    [Grid.ColumnProperty] = 5,
                    Classes = { "filter-toggle", "doc-compact-toggle" },
                    [!ToggleButton.IsCheckedProperty] = new Binding("IsCompactRows") { Mode = BindingMode.TwoWay },
                    [ToolTip.TipProperty] = Strings.DocumentsCompactRowsTooltip,
                    Content = new FluentIcon { Icon = AppIcon.List },
                },
            },
        };

        var results = new Panel
        {
            Children =
            {
                new DocumentListView { [!IsVisibleProperty] = new Binding("IsFlatLayout") },
                new DocumentTreeView { [!IsVisibleProperty] = new Binding("IsTreeLayout") },
                new StackPanel
                {
                    Classes = { "doc-empty" },
                    [!IsVisibleProperty] = new Binding("ShowNoDocuments"),
                    Children =
                    {
                        new FluentIcon { Classes = { "doc-empty-glyph", "icon-muted" }, Icon = AppIcon.Document },
                        new TextBlock
                        {
                            Classes = { "doc-empty-title" },
                            Text = Strings.DocumentsEmptyNoDocumentsTitle,
                        },
                        new TextBlock
                        {
                            Text = Strings.DocumentsEmptyNoDocumentsText,
                            TextWrapping = TextWrapping.Wrap,
                            TextAlignment = TextAlignment.Center,
                        },
                        new Button
                        {
                            Classes = { "accent" },
                            [!Button.CommandProperty] = new Binding("AddDocumentCommand"),
                            Content = Strings.DocumentsAddDocument,
                        },
                    },
                },
                new StackPanel
                {
                    Classes = { "doc-empty" },
                    [!IsVisibleProperty] = new Binding("ShowNoMatches"),
                    Children =
                    {
                        new TextBlock
                        {
                            Text = Strings.DocumentsEmptyNoMatch,
                            TextWrapping = TextWrapping.Wrap,
                            TextAlignment = TextAlignment.Center,
                        },
                        new Button
                        {
                            Classes = { "sm" },
                            [!Button.CommandProperty] = new Binding("ClearFiltersCommand"),
                            Content = Strings.DocumentsClear,
                        },
                    },
                },
            },
        };

        var master = new DockPanel
        {
            [Grid.ColumnProperty] = 0,
            Classes = { "doc-master" },
            [!WidthProperty] = new Binding("PaneWidth"),
            [!IsVisibleProperty] = new Binding("IsPaneExpanded"),
            Children =
            {
                new Border
                {
                    [DockPanel.DockProperty] = Dock.Top,
                    Classes = { "doc-master-head" },
                    Child = new StackPanel
                    {
                        Spacing = 8d,
                        Children =
                        {
                            searchRow,
                            suggestion,
                            didYouMean,
                            filtersHead,
                            filterGrid,
                            viewRow,
                            countRow,
                        },
                    },
                },
                results,
            },
        };

        var splitter = new Thumb
        {
            [Grid.ColumnProperty] = 1,
            Classes = { "doc-splitter" },
            [!IsVisibleProperty] = new Binding("IsPaneExpanded"),
            [ToolTip.TipProperty] = Strings.DocumentsSplitterTooltip,
        };
        splitter.DragDelta += OnSplitterDragDelta;
        splitter.DragCompleted += OnSplitterDragCompleted;

        var detail = new Panel
        {
            [Grid.ColumnProperty] = 1,
            Children =
            {
                new TextBlock
                {
                    Classes = { "doc-detail-hint" },
                    Text = Strings.DocumentsSelectDocumentHint,
                    [!IsVisibleProperty] = new Binding("SelectedDocument") { Converter = ObjectConverters.IsNull },
                },
                new DocumentDetailPane
                {
                    [!DataContextProperty] = new Binding("SelectedDocument"),
                    [!IsVisibleProperty] = new Binding { Converter = ObjectConverters.IsNotNull },
                },
            },
        };

        var root = new Grid
        {
            Background = Brushes.Transparent,
            Children =
            {
                new DockPanel
                {
                    Children =
                    {
                        new PageHeader
                        {
                            [DockPanel.DockProperty] = Dock.Top,
                            Title = Strings.Documents,
                            [!PageHeader.DescriptionProperty] = new Binding("HeaderDescription"),
                        },
                        toolbar,
                        banners,
                        queueStrip,
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                            Children =
                            {
                                // In the detail's full screen the list and its filters step aside.
                                new Grid
                                {
                                    ColumnDefinitions = new ColumnDefinitions("Auto,Auto"),
                                    [!IsVisibleProperty] = new Binding("SelectedDocument.IsFullScreen") { Converter = BoolConverters.Not, FallbackValue = true },
                                    Children = { rail, master, splitter },
                                },
                                detail,
                            },
                        },
                    },
                },
            },
        };
        DragDrop.SetAllowDrop(root, true);

        Content = root;

        var nameScope = new NameScope();
        nameScope.Register("HelpButton", helpButton);
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }
}
