using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

/// <summary>
/// The detail pane's visual tree, built in code like the Documents page: header with the document's
/// actions, banners, the metadata / tags / people section, the Preview and Text tabs with the search
/// hit bar, and the page reel, thumbnail strip and text units that the code-behind drives.
/// </summary>
public partial class DocumentDetailPane
{
    private ScrollViewer PagesScroll = null!;
    private ItemsControl PagesHost = null!;
    private ItemsControl ThumbStrip = null!;
    private ItemsControl TextUnits = null!;
    private ItemsControl OfficeUnits = null!;

    private static readonly FuncDataTemplate<object> UnitTemplate = new((_, _) => BuildDocumentUnit());

    private void InitializeComponent()
    {
        var header = new StackPanel
        {
            [DockPanel.DockProperty] = Dock.Top,
            Classes = { "doc-detail-head" },
            Spacing = 6,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 8,
                    Children =
                    {
                        new FluentIcon { [!FluentIcon.IconProperty] = new Binding("KindIcon") },
                        new TextBlock { Classes = { "doc-detail-title" }, FontWeight = FontWeight.SemiBold, [!TextBlock.TextProperty] = new Binding("Title") },
                    },
                },
                new TextBlock { Classes = { "doc-detail-meta" }, TextWrapping = TextWrapping.Wrap, [!TextBlock.TextProperty] = new Binding("HeaderMetaText") },
                new WrapPanel
                {
                    Orientation = Orientation.Horizontal,
                    ItemSpacing = 12,
                    Children =
                    {
                        Action("Otwórz", "OpenCommand", "ShowOpen"),
                        Action("Zapisz kopię", "SaveCopyCommand", "ShowSaveCopy"),
                        Action("Pokaż w folderze", "RevealInFolderCommand", "ShowReveal"),
                        Action("Edytuj", "BeginEditMetaCommand", "CanDelete"),
                        Action("Ponów OCR", "RetryOcrCommand", "ShowRetryOcr"),
                        Action("Ponów przetwarzanie", "RetryProcessingCommand", "ShowRetryProcessing"),
                        Action("Usuń", "DeleteCommand", "CanDelete"),
                        Action("Przywróć", "RestoreCommand", "IsDeleted"),
                        Action("Usuń na zawsze", "DeletePermanentlyCommand", "IsDeleted"),
                        Action("Szczegóły", "ToggleExpandedCommand", "ShowFold"),
                        new Button
                        {
                            Classes = { "link" },
                            [!Button.CommandProperty] = new Binding("ToggleFullScreenCommand"),
                            [!ContentControl.ContentProperty] = new Binding("FullScreenLabel"),
                            [!ToolTip.TipProperty] = new Binding("FullScreenTooltip"),
                            [!IsVisibleProperty] = new Binding("ShowFullScreenToggle"),
                        },
                    },
                },
                Banner("banner-below", new Binding("ErrorText"), "ShowFailedBanner"),
                Banner("banner-info", new Binding("ProcessingBannerText"), "ShowProcessingBanner"),
                Banner("banner-info", new Binding { Source = Strings.DocumentTextOnlyLong }, "ShowTextOnlyBanner"),
                BuildDetails(),
                BuildTabsRow(),
            },
        };

        PagesHost = new ItemsControl
        {
            Classes = { "doc-pages" },
            [!ItemsControl.ItemsSourceProperty] = new Binding("Preview.Pages"),
            ItemTemplate = new FuncDataTemplate<DocumentPreviewPageViewModel>((_, _) => new Border
            {
                Classes = { "doc-page" },
                Margin = new Thickness(0, 0, 0, 12),
                HorizontalAlignment = HorizontalAlignment.Center,
                Background = Brushes.White,
                [!IsVisibleProperty] = new Binding("IsShown"),
                [!WidthProperty] = new Binding("DisplayWidth"),
                [!HeightProperty] = new Binding("DisplayHeight"),
                Child = new Image { [!EncodedImage.BytesProperty] = new Binding("ImageBytes") },
            }),
        };
        PagesScroll = new ScrollViewer { [Grid.ColumnProperty] = 1, Content = PagesHost, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        ThumbStrip = new ItemsControl
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding("Preview.Pages"),
            ItemTemplate = new FuncDataTemplate<DocumentPreviewPageViewModel>((_, _) => new Button
            {
                Classes = { "doc-thumb-tile" },
                [!Button.CommandProperty] = new Binding("GoToCommand"),
                [!ToolTip.TipProperty] = new Binding("Tooltip"),
                Content = new StackPanel
                {
                    Children =
                    {
                        new Image { Width = 56, [!EncodedImage.BytesProperty] = new Binding("ImageBytes") },
                        new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, [!TextBlock.TextProperty] = new Binding("PageNumber") },
                    },
                },
            }),
        };
        TextUnits = new ItemsControl { [!ItemsControl.ItemsSourceProperty] = new Binding("Units"), ItemTemplate = UnitTemplate };
        OfficeUnits = new ItemsControl { [!ItemsControl.ItemsSourceProperty] = new Binding("Units"), ItemTemplate = UnitTemplate };

        var preview = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            [!IsVisibleProperty] = Both("IsPreviewTab", "ShowPagedPreview"),
            Children =
            {
                new ScrollViewer { [Grid.ColumnProperty] = 0, Content = ThumbStrip, [!IsVisibleProperty] = new Binding("Preview.ShowThumbnails") },
                PagesScroll,
            },
        };

        Content = new DockPanel
        {
            Classes = { "doc-detail" },
            Children =
            {
                header,
                new Panel
                {
                    Children =
                    {
                        preview,
                        new ScrollViewer { Content = OfficeUnits, [!IsVisibleProperty] = Both("IsPreviewTab", "ShowOfficePreview") },
                        new ScrollViewer { Content = TextUnits, [!IsVisibleProperty] = new Binding("IsTextTab") },
                    },
                },
            },
        };
    }

    private static Control BuildDetails()
    {
        var editor = new StackPanel
        {
            Spacing = 6,
            [!IsVisibleProperty] = new Binding("IsEditingMeta"),
            Children =
            {
                new TextBox { [!TextBox.TextProperty] = new Binding("DraftTitle") { Mode = BindingMode.TwoWay } },
                new CalendarDatePicker
                {
                    SelectedDateFormat = CalendarDatePickerFormat.Custom,
                    CustomDateFormatString = "dd.MM.yyyy",
                    [!CalendarDatePicker.SelectedDateProperty] = new Binding("DraftDate") { Mode = BindingMode.TwoWay },
                },
                new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 60, [!TextBox.TextProperty] = new Binding("DraftNotes") { Mode = BindingMode.TwoWay } },
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 8,
                    Children =
                    {
                        new Button { Content = Strings.Cancel, [!Button.CommandProperty] = new Binding("CancelEditMetaCommand") },
                        new Button { Classes = { "accent" }, Content = Strings.Save, [!Button.CommandProperty] = new Binding("SaveMetaCommand") },
                    },
                },
            },
        };

        return new StackPanel
        {
            Classes = { "doc-detail-section" },
            Spacing = 6,
            [!IsVisibleProperty] = new Binding("ShowDetails"),
            Children =
            {
                editor,
                new TextBlock { TextWrapping = TextWrapping.Wrap, [!TextBlock.TextProperty] = new Binding("Notes"), [!IsVisibleProperty] = new Binding("HasNotes") },
                new WrapPanel
                {
                    Children =
                    {
                        new ItemsControl
                        {
                            [!ItemsControl.ItemsSourceProperty] = new Binding("Tags"),
                            ItemsPanel = LabelsPanelTemplate,
                            ItemTemplate = new FuncDataTemplate<object>((_, sp) => (Control)DetailItemBuilders.BuildTagChip(null!)),
                        },
                        new TextBox { MinWidth = 140, Watermark = Strings.DocumentTagAddPlaceholder, [!TextBox.TextProperty] = new Binding("NewTagText") { Mode = BindingMode.TwoWay } },
                        new Button { Content = "+", [ToolTip.TipProperty] = Strings.DocumentTagAddTooltip, [!Button.CommandProperty] = new Binding("AddTagCommand") },
                    },
                },
                new WrapPanel
                {
                    Children =
                    {
                        new ItemsControl { [!ItemsControl.ItemsSourceProperty] = new Binding("People"), ItemsPanel = PersonsPanelTemplate, ItemTemplate = PersonTemplate },
                        new PersonPickerBox
                        {
                            MinWidth = 180,
                            Watermark = Strings.DocumentPersonAddPlaceholder,
                            [!AutoCompleteBox.ItemsSourceProperty] = new Binding("PersonSuggestions"),
                            [!AutoCompleteBox.SelectedItemProperty] = new Binding("NewPerson") { Mode = BindingMode.TwoWay },
                            [!AutoCompleteBox.TextProperty] = new Binding("NewPersonText") { Mode = BindingMode.TwoWay },
                        },
                        new Button { Content = "+", [!Button.CommandProperty] = new Binding("AddPersonCommand") },
                    },
                },
                new WrapPanel
                {
                    [!IsVisibleProperty] = new Binding("ShowFacilities"),
                    Children =
                    {
                        new ItemsControl { [!ItemsControl.ItemsSourceProperty] = new Binding("Facilities"), ItemsPanel = FacilitiesPanelTemplate, ItemTemplate = FacilityTemplate },
                        new ComboBox
                        {
                            PlaceholderText = Strings.DocumentFacilityPickerPlaceholder,
                            [!ItemsControl.ItemsSourceProperty] = new Binding("FacilityOptions"),
                            [!SelectingItemsControl.SelectedItemProperty] = new Binding("NewFacility") { Mode = BindingMode.TwoWay },
                            ItemTemplate = new FuncDataTemplate<LinkTargetOption>((o, _) => new TextBlock { Text = o?.DisplayName }),
                        },
                    },
                },
            },
        };
    }

    private static Control BuildTabsRow() => new StackPanel
    {
        Orientation = Orientation.Horizontal,
        Spacing = 8,
        Children =
        {
            new RadioButton { GroupName = "doc-tab", Content = "Podgląd", [!ToggleButton.IsCheckedProperty] = new Binding("IsPreviewTab") { Mode = BindingMode.TwoWay } },
            new RadioButton { GroupName = "doc-tab", Content = "Tekst", [!ToggleButton.IsCheckedProperty] = new Binding("IsTextTab") { Mode = BindingMode.TwoWay } },
            new TextBlock { VerticalAlignment = VerticalAlignment.Center, [!TextBlock.TextProperty] = new Binding("Preview.PageOfText"), [!IsVisibleProperty] = new Binding("HasPreview") },
            new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4,
                [!IsVisibleProperty] = new Binding("HasHits"),
                Children =
                {
                    new Button { Content = "‹", [!Button.CommandProperty] = new Binding("PreviousHitCommand"), [!IsEnabledProperty] = new Binding("CanNavigateHits") },
                    new TextBlock { VerticalAlignment = VerticalAlignment.Center, [!TextBlock.TextProperty] = new Binding("HitBarText") },
                    new Button { Content = "›", [!Button.CommandProperty] = new Binding("NextHitCommand"), [!IsEnabledProperty] = new Binding("CanNavigateHits") },
                },
            },
        },
    };

    private static Button Action(string label, string command, string visibleWhen) => new()
    {
        Classes = { "link" },
        Content = label,
        [!Button.CommandProperty] = new Binding(command),
        [!IsVisibleProperty] = new Binding(visibleWhen),
    };

    private static Border Banner(string cssClass, Binding text, string visibleWhen) => new()
    {
        Classes = { cssClass },
        [!IsVisibleProperty] = new Binding(visibleWhen),
        Child = new TextBlock { TextWrapping = TextWrapping.Wrap, [!TextBlock.TextProperty] = text },
    };

    private static MultiBinding Both(string first, string second) => new()
    {
        Converter = BoolConverters.And,
        Bindings = { new Binding(first), new Binding(second) },
    };
}
