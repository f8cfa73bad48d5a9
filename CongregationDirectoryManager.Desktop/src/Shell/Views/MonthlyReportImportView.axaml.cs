/*
 * Builds the monthly report import page entirely in code and routes file drops to the view model.
 * InitializeComponent assembles a root grid that accepts drops, a dock panel with the page header,
 * toolbar and footer, and a body grid holding four stacked views. Each view binds IsVisible to a
 * view model flag: IsEmpty, IsImporting, HasRows or HasResult. All bindings use string paths
 * resolved against the DataContext at runtime. OnDrop acts only when that DataContext is a
 * MonthlyReportImportViewModel, and it forwards the filtered local file paths to AddPathsAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class MonthlyReportImportView : UserControl
{
    public MonthlyReportImportView()
    {
        InitializeComponent();
        // The drop handler sits on the view itself, so drops on the root grid reach it through the
        // routed DropEvent. The root grid gets AllowDrop in InitializeComponent.
        AddHandler(DragDrop.DropEvent, OnDrop);
    }

    /// <summary>
    /// async void because it is a routed event handler. Only local .xls/.xlsx/.pdf files are
    /// kept; if nothing remains, the drop is ignored.
    /// </summary>
    private async void OnDrop(object? sender, DragEventArgs e)
    {
        // A drop that arrives before a matching view model is set, or while another DataContext is
        // present, is discarded.
        if (DataContext is not MonthlyReportImportViewModel vm)
        {
            return;
        }

        // A drag without files can yield null from GetFiles, so an empty collection stands in.
        // TryGetLocalPath gives null for non-local items, and OfType<string> drops those nulls.
        // The extension is lower-cased before the check, so "Report.XLSX" and "scan.pdf" are kept
        // while "notes.docx" is dropped.
        var paths = (e.Data.GetFiles() ?? [])
            .Select(f => f.TryGetLocalPath())
            .OfType<string>()
            .Where(p => System.IO.Path.GetExtension(p).ToLowerInvariant() is ".xls" or ".xlsx" or ".pdf")
            .ToList();
        if (paths.Count > 0)
        {
            // All accepted paths go to the view model in one call rather than one call per file.
            await vm.AddPathsAsync(paths);
        }
    }

    /// <summary>
    /// The body grid stacks the empty, progress, rows and result views in one cell. Their bound
    /// IsVisible flags decide which one shows. The header and toolbar dock top, the footer docks
    /// bottom, and the last child fills.
    /// </summary>
    private void InitializeComponent()
    {
        var root = new Grid();
        DragDrop.SetAllowDrop(root, true);

        var dock = new DockPanel();
        root.Children.Add(dock);

        var header = new PageHeader
        {
            Title = Strings.MonthlyReportImportPageTitle,
            Description = Strings.MonthlyReportImportPageDescription,
        };
        DockPanel.SetDock(header, Dock.Top);
        dock.Children.Add(header);

        dock.Children.Add(BuildToolbar());
        dock.Children.Add(BuildFooter());

        var body = new Grid();
        body.Children.Add(BuildEmptyState());
        body.Children.Add(BuildProgressState());
        body.Children.Add(BuildRowsView());
        body.Children.Add(BuildResultView());
        dock.Children.Add(body);

        Content = root;
    }

    private Border BuildToolbar()
    {
        var toolbar = new Border();
        toolbar.Classes.Add("mri-toolbar");
        // DockPanel docks children in the order they are added, so the toolbar, added after the
        // header, sits directly below it.
        DockPanel.SetDock(toolbar, Dock.Top);
        // The toolbar and footer appear only once rows exist. The empty state has its own pick
        // button.
        toolbar.Bind(IsVisibleProperty, new Binding("HasRows"));

        // Column 2 is the star spacer that pushes the link buttons to the right edge. Columns 3 to
        // 7 alternate links and separators.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto,Auto,Auto,Auto,Auto"),
            VerticalAlignment = VerticalAlignment.Center,
        };

        var pick = new Button { Content = Strings.PickFilesEllipsisAction };
        pick.Classes.Add("sm");
        pick.Bind(Button.CommandProperty, new Binding("PickFilesCommand"));
        Grid.SetColumn(pick, 0);
        grid.Children.Add(pick);

        // TwoWay lets ticking the box write HideMatchedRows back. Its label is also bound, so the
        // view model supplies the text instead of a fixed string.
        var hideMatched = new CheckBox { Margin = new Thickness(16, 0, 0, 0) };
        hideMatched.Bind(ToggleButton.IsCheckedProperty, new Binding("HideMatchedRows") { Mode = BindingMode.TwoWay });
        hideMatched.Bind(ContentControl.ContentProperty, new Binding("HideMatchedRowsLabel"));
        Grid.SetColumn(hideMatched, 1);
        grid.Children.Add(hideMatched);

        // The link buttons take columns 3, 5 and 7, with separators in 4 and 6.
        grid.Children.Add(LinkButton(Strings.ExpandAllAction, "ExpandAllCommand", 3));
        grid.Children.Add(LinkSeparator(4));
        grid.Children.Add(LinkButton(Strings.CollapseAllAction, "CollapseAllCommand", 5));
        grid.Children.Add(LinkSeparator(6));
        grid.Children.Add(LinkButton(Strings.Clear, "ClearCommand", 7));

        toolbar.Child = grid;
        return toolbar;
    }

    /// <summary>
    /// The command path is only resolved when the binding attaches to a DataContext. A path the
    /// view model lacks leaves the button without a command.
    /// </summary>
    private static Button LinkButton(string text, string commandPath, int column)
    {
        var button = new Button { Content = text };
        button.Classes.Add("contact-linkbtn");
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        Grid.SetColumn(button, column);
        return button;
    }

    private static TextBlock LinkSeparator(int column)
    {
        // The separator is centred vertically to line up with the link buttons beside it.
        var separator = new TextBlock { Text = "·", VerticalAlignment = VerticalAlignment.Center };
        separator.Classes.Add("contact-linkbtn-sep");
        Grid.SetColumn(separator, column);
        return separator;
    }

    private Border BuildFooter()
    {
        var footer = new Border();
        footer.Classes.Add("mri-footer");
        // The footer is added before the body, so the body is the last child and fills the space
        // between toolbar and footer.
        DockPanel.SetDock(footer, Dock.Bottom);
        footer.Bind(IsVisibleProperty, new Binding("HasRows"));

        // Column 1 is the star spacer that pushes the hint and the import button to the right
        // edge.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto"),
            VerticalAlignment = VerticalAlignment.Center,
        };

        var counts = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 14 };
        Grid.SetColumn(counts, 0);
        // The discarded out values are rows whose value block needs no extra styling; only the
        // issue count keeps its block.
        counts.Children.Add(CountPair(Strings.RowsCountLabel, "RowCount", out _));
        counts.Children.Add(CountPair(Strings.ToWriteCountLabel, "ToWriteCount", out _));
        counts.Children.Add(CountPair(Strings.SkippedLabel, "SkippedCount", out _));
        counts.Children.Add(CountPair(Strings.IssuesCountLabel, "IssueCount", out var issues));
        // The issue count is styled warning when there are issues and ok otherwise. The two
        // bindings are complementary, so exactly one class applies.
        issues.BindClass("warning", new Binding("HasIssues"), null);
        issues.BindClass("ok", new Binding("!HasIssues"), null);
        grid.Children.Add(counts);

        // The right margin of 14 keeps the hint from touching the import button in the next
        // column.
        var blockHint = new TextBlock { Margin = new Thickness(0, 0, 14, 0) };
        blockHint.Classes.Add("mri-block-hint");
        blockHint.Bind(TextBlock.TextProperty, new Binding("ImportBlockedHint"));
        // The blocked-import hint shows only when issues exist.
        blockHint.Bind(IsVisibleProperty, new Binding("HasIssues"));
        Grid.SetColumn(blockHint, 2);
        grid.Children.Add(blockHint);

        var import = new Button { Content = Strings.ImportMenuAction };
        import.Classes.Add("accent");
        import.Bind(Button.CommandProperty, new Binding("ImportCommand"));
        Grid.SetColumn(import, 3);
        grid.Children.Add(import);

        footer.Child = grid;
        return footer;
    }

    /// <summary>
    /// The value block is returned through out so callers can style it, as the issue count does.
    /// </summary>
    private static StackPanel CountPair(string label, string valuePath, out TextBlock value)
    {
        // Caption, colon and value are separate blocks with 4 units of spacing between them. For
        // example, RowsCountLabel with a RowCount of 12 shows the caption, a gap, ":", a gap and
        // "12".
        var pair = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };

        var caption = new TextBlock { Text = label };
        caption.Classes.Add("mri-count");
        pair.Children.Add(caption);

        var colon = new TextBlock { Text = ":" };
        colon.Classes.Add("mri-count");
        pair.Children.Add(colon);

        value = new TextBlock();
        value.Classes.Add("mri-count-num");
        // The value text comes only from the binding, so it stays empty until the DataContext
        // supplies the path.
        value.Bind(TextBlock.TextProperty, new Binding(valuePath));
        pair.Children.Add(value);

        return pair;
    }

    private StackPanel BuildEmptyState()
    {
        var empty = new StackPanel();
        empty.Classes.Add("mri-empty");
        // The empty state shares the body cell with the other three views and shows only while
        // IsEmpty is true.
        empty.Bind(IsVisibleProperty, new Binding("IsEmpty"));

        var dropZoneContent = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, Spacing = 8 };

        var icon = new FluentIcon { Icon = AppIcon.DocumentArrowUp };
        icon.Classes.Add("contact-dropzone-icon");
        icon.Classes.Add("icon-24");
        icon.Classes.Add("icon-muted");
        dropZoneContent.Children.Add(icon);

        var dropText = new TextBlock { Text = Strings.DragSheetsHere, HorizontalAlignment = HorizontalAlignment.Center };
        dropText.Classes.Add("contact-dropzone-text");
        dropZoneContent.Children.Add(dropText);

        var pick = new Button { Content = Strings.PickFilesEllipsisAction, HorizontalAlignment = HorizontalAlignment.Center };
        pick.Classes.Add("accent");
        pick.Bind(Button.CommandProperty, new Binding("PickFilesCommand"));
        dropZoneContent.Children.Add(pick);

        // MinWidth keeps the drop zone at least 420 wide even when its text and button are
        // narrower.
        var dropZone = new Border { MinWidth = 420, Child = dropZoneContent };
        dropZone.Classes.Add("contact-dropzone");
        empty.Children.Add(dropZone);

        var hint = new TextBlock
        {
            MaxWidth = 520,
            TextWrapping = TextWrapping.Wrap,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = TextAlignment.Center,
        };
        hint.Classes.Add("mri-hint");
        // The hint is built from inlines so one sentence can be semibold: the intro run, a space,
        // then the FilesNotModified run.
        var inlines = hint.Inlines!;
        inlines.Add(new Run(Strings.MonthlyReportFileIntro));
        inlines.Add(" ");
        inlines.Add(new Run(Strings.FilesNotModified) { FontWeight = FontWeight.SemiBold });
        empty.Children.Add(hint);

        return empty;
    }

    private StackPanel BuildProgressState()
    {
        var progress = new StackPanel();
        progress.Classes.Add("mri-empty");
        // The progress view reuses the empty-state class but shows only while IsImporting is true.
        progress.Bind(IsVisibleProperty, new Binding("IsImporting"));

        var percent = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        percent.Classes.Add("wizard-progress-pct");
        // ProgressPercent drives both the label and a bar fixed to the range 0 to 100. Example: 42
        // shows "42%" and fills 42 percent of the bar.
        percent.Bind(TextBlock.TextProperty, new Binding("ProgressPercent") { StringFormat = "{0}%" });
        progress.Children.Add(percent);

        // The bar has a fixed width of 360 so it does not stretch with the window.
        var bar = new ProgressBar { Minimum = 0, Maximum = 100, Width = 360 };
        bar.Bind(RangeBase.ValueProperty, new Binding("ProgressPercent"));
        progress.Children.Add(bar);

        var cancel = new Button { Content = Strings.Cancel, HorizontalAlignment = HorizontalAlignment.Center };
        // Cancel binds to CancelImportCommand, so stopping an import is the view model's job.
        cancel.Bind(Button.CommandProperty, new Binding("CancelImportCommand"));
        progress.Children.Add(cancel);

        return progress;
    }

    private ScrollViewer BuildRowsView()
    {
        var scroller = new ScrollViewer();
        // The rows view shows while HasRows is true, the same flag that shows the toolbar and
        // footer.
        scroller.Bind(IsVisibleProperty, new Binding("HasRows"));

        var panel = new StackPanel { Margin = new Thickness(24, 14, 24, 20), Spacing = 12 };

        // BuildSectionsItemsPanel supplies the panel that lays out the sections. Each section view
        // model gets a fresh control from BuildSectionTemplate, whose bindings resolve against
        // that section.
        var sections = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(BuildSectionsItemsPanel),
            ItemTemplate = new FuncDataTemplate<MonthlyReportFileSectionViewModel>((_, _) => BuildSectionTemplate()),
        };
        sections.Bind(ItemsControl.ItemsSourceProperty, new Binding("Sections"));
        panel.Children.Add(sections);

        var allMatchedHint = new TextBlock { Text = Strings.AllRowsMatchedHiddenHint };
        allMatchedHint.Classes.Add("contact-field-muted");
        // The hint fills the space that would otherwise be blank when every row is matched and
        // HideMatchedRows hides them all.
        allMatchedHint.Bind(IsVisibleProperty, new Binding("AllRowsMatchedHidden"));
        panel.Children.Add(allMatchedHint);

        var note = new TextBlock { Text = Strings.FilesNotModifiedDbOnlyNote };
        note.Classes.Add("mri-result-note");
        panel.Children.Add(note);

        scroller.Content = panel;
        return scroller;
    }

    private ScrollViewer BuildResultView()
    {
        var scroller = new ScrollViewer();
        // The result view shows while HasResult is true. Its bindings read through the Result
        // object, so they show nothing while Result is null.
        scroller.Bind(IsVisibleProperty, new Binding("HasResult"));

        var panel = new StackPanel { Margin = new Thickness(24, 18, 24, 18), Spacing = 14 };

        var cardContent = new StackPanel { Spacing = 4 };

        var intro = new TextBlock { Text = Strings.ImportCompleteIntro };
        intro.Classes.Add("mri-result-intro");
        cardContent.Children.Add(intro);

        // Only the first result row gets a top margin of 6, which separates it from the intro. The
        // later rows pass default, a zero thickness.
        cardContent.Children.Add(ResultRow(Strings.SavedReportsLabel, "Result.SavedReports", new Thickness(0, 6, 0, 0)));
        cardContent.Children.Add(ResultRow(Strings.SavedFieldsLabel, "Result.SavedFields", default));
        cardContent.Children.Add(ResultRow(Strings.SkippedLabel, "Result.Skipped", default));
        // The write error count is read from the failures list itself, so it always matches the
        // items listed below.
        cardContent.Children.Add(ResultRow(Strings.WriteErrorsLabel, "Result.Failures.Count", default));

        var failures = new ItemsControl
        {
            Margin = new Thickness(0, 6, 0, 0),
            ItemTemplate = new FuncDataTemplate<MonthlyReportRowFailure>((_, _) => BuildFailureTemplate()),
        };
        failures.Bind(ItemsControl.ItemsSourceProperty, new Binding("Result.Failures"));
        // The failure list is hidden by HasFailures instead of being left empty.
        failures.Bind(IsVisibleProperty, new Binding("HasFailures"));
        cardContent.Children.Add(failures);

        var note = new TextBlock { Text = Strings.FilesNotModifiedResultNote };
        note.Classes.Add("mri-result-note");
        cardContent.Children.Add(note);

        var importNext = new Button
        {
            Content = Strings.ImportNextSheetsAction,
            Margin = new Thickness(0, 10, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        importNext.Classes.Add("accent");
        // ImportNextCommand is bound here, so any reset for the next batch of sheets happens in
        // the view model.
        importNext.Bind(Button.CommandProperty, new Binding("ImportNextCommand"));
        cardContent.Children.Add(importNext);

        var card = new Border { Child = cardContent };
        card.Classes.Add("mri-result-card");
        panel.Children.Add(card);

        scroller.Content = panel;
        return scroller;
    }

    /// <summary>
    /// The caption takes the star column and the value the Auto column, which pushes each value to
    /// the right edge of the card.
    /// </summary>
    private static Grid ResultRow(string label, string valuePath, Thickness margin)
    {
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = margin,
        };

        var caption = new TextBlock { Text = label };
        caption.Classes.Add("kv-label");
        Grid.SetColumn(caption, 0);
        row.Children.Add(caption);

        var value = new TextBlock();
        value.Classes.Add("kv-value");
        // The path may be nested, as in "Result.Failures.Count", and is followed step by step from
        // the DataContext.
        value.Bind(TextBlock.TextProperty, new Binding(valuePath));
        Grid.SetColumn(value, 1);
        row.Children.Add(value);

        return row;
    }
}
