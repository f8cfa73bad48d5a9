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
    private HistoricalMonthAuditViewModel? _vmRef;
    private bool _vmIsBulk;
    private CongregationDirectoryManager.Core.CdmMigrationsFlow? _autoNavFlow;

    public MonthlyReportImportView()
    {
        InitializeComponent();
        AddHandler(DragDrop.DropEvent, OnDrop);
        AttachedToVisualTree += OnAttached;
        DetachedFromVisualTree += OnDetached;
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Handlers are unhooked from the old view model before hooking the new one, so events from
        // the old one no longer reach this view.
        DetachFromVm();
        AttachToVm();
        EnsureAutoNavFlow();
    }

    private void OnAttached(object? sender, VisualTreeAttachmentEventArgs e)
    {
        AttachToVm();
        EnsureAutoNavFlow();
        EnsureVm();
    }

    private void EnsureAutoNavFlow()
    {
        // Skips service lookup and flow start in the designer.
        if (Avalonia.Controls.Design.IsDesignMode) return;
        if (DataContext is not HistoricalMonthAuditViewModel vm) return;
        // A new flow is built only when the view model's Navigation differs from the one the
        // current flow wraps. If the service is not registered, the existing flow, possibly null,
        // is kept.
        if (!ReferenceEquals(_autoNavFlow?.ParentNavigation, vm.Navigation))
        {
            var services = CongregationDirectoryManager.Desktop.Infrastructure.DesktopServiceProvider.Services;
            var nav = services.GetService(typeof(CongregationDirectoryManager.Core.CdmMigrationsNavigation))
                as CongregationDirectoryManager.Core.CdmMigrationsNavigation;
            if (nav != null)
            {
                _autoNavFlow = new CongregationDirectoryManager.Core.CdmMigrationsFlow(nav, vm.Navigation);
            }
        }
        if (_autoNavFlow == null) return;
        var sm = _autoNavFlow.StateMachine;
        // Only an Undecided flow is started or cancelled here. A Pending flow is resolved to a
        // next state, and any other state is left alone.
        if (sm.State == CongregationDirectoryManager.Core.CdmMigrationsState.Undecided)
        {
            // If entry is blocked, the reason, when present, is shown on the end-month card and
            // the flow is cancelled instead of begun.
            if (vm.ShouldBlockImportEntry())
            {
                if (!string.IsNullOrWhiteSpace(vm.BlockedImportReason))
                {
                    vm.EndMonthCardIssue = vm.BlockedImportReason;
                }
                sm.Cancel();
                return;
            }
            // BeginAsync is not awaited because this runs from synchronous event handlers.
            _ = _autoNavFlow.BeginAsync();
        }
        else if (sm.State == CongregationDirectoryManager.Core.CdmMigrationsState.Pending)
        {
            // The flow stays Migrating while months remain or nothing matched. Example: 2 months
            // pending gives Migrating, and 0 pending with OkCount 5 gives Done.
            var next = (vm.MonthsPendingImport > 0 || vm.OkCount == 0)
                ? CongregationDirectoryManager.Core.CdmMigrationsState.Migrating
                : CongregationDirectoryManager.Core.CdmMigrationsState.Done;
            _autoNavFlow.SetMigrating(next);
        }
    }

    private void EnsureVm()
    {
        if (DataContext is not HistoricalMonthAuditViewModel)
        {
            var services = CongregationDirectoryManager.Desktop.Infrastructure.DesktopServiceProvider.Services;
            services.GetService(typeof(HistoricalMonthAuditViewModel));
        }
    }

    /// <summary>
    /// The flow is disposed and cleared on detach, so the next attach builds a fresh one through
    /// EnsureAutoNavFlow.
    /// </summary>
    private void OnDetached(object? sender, VisualTreeAttachmentEventArgs e)
    {
        DetachFromVm();
        _autoNavFlow?.Dispose();
        _autoNavFlow = null;
    }

    private void AttachToVm()
    {
        // OnAttached and OnDataContextChanged can both run for the same view model. This guard
        // stops the handlers from being subscribed twice.
        if (ReferenceEquals(DataContext, _vmRef)) return;
        DetachFromVm();
        if (DataContext is HistoricalMonthAuditViewModel vm)
        {
            _vmRef = vm;
            vm.FluentPickRequested += OnFluentPickRequested;
            vm.RunFinished += OnRunFinished;
            // Snapshot of the Files section's IsSelected at attach time. Later IsSelected changes
            // are compared against it.
            _vmIsBulk = vm.Files.IsSelected;
            vm.Files.PropertyChanged += OnSectionPropertyChanged;
            vm.Files.Rows.CollectionChanged += OnSectionCollectionChanged;
        }
    }

    private void DetachFromVm()
    {
        if (_vmRef is null) return;
        _vmRef.FluentPickRequested -= OnFluentPickRequested;
        _vmRef.RunFinished -= OnRunFinished;
        _vmRef.Files.PropertyChanged -= OnSectionPropertyChanged;
        _vmRef.Files.Rows.CollectionChanged -= OnSectionCollectionChanged;
        _vmRef = null;
    }

    private async Task<bool> OnFluentPickRequested(Avalonia.Platform.Storage.FolderPickerOpenOptions _)
    {
        // Falls back to the desktop main window when this control is not in a visual tree. Both
        // null-forgiving operators assume a classic desktop lifetime with a main window.
        var owner = TopLevel.GetTopLevel(this) ?? (Avalonia.Application.Current!.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)!.MainWindow!;
        var panel = new MonthlyReportFluentPickPanel(owner);
        var (dlg, content) = FluentPickDialog.Wrap(panel);
        // Bridges the dialog's Closed event to a task that can be raced against the cancellation
        // token. TrySetResult keeps a repeated Closed event from throwing.
        var dlgTcs = new TaskCompletionSource<bool>();
        dlg.Closed += (_, _) => dlgTcs.TrySetResult(true);
        // File picking is started without awaiting, and the fluent dialog is closed straight away.
        // OpenFilesAsync uses panel.Owner rather than the dialog, so the file picker does not
        // depend on the dialog staying open.
        panel.FilesSelected += () => { _ = OpenFilesAsync(panel); content.Close(); };
        FluentPickDialog.SetPicker(dlg, panel);
        await dlg.ShowAsync();
        try {
            await using var cts = dlg.MountCompletionCts();
            // Completes when the dialog's Closed handler sets dlgTcs, or throws
            // OperationCanceledException once the mounted token is cancelled. The infinite delay
            // never finishes on its own, so the token is the only other way out. The outer await
            // rethrows that cancellation, and the catch maps it to false.
            await await Task.WhenAny(dlgTcs.Task, Task.Delay(Timeout.Infinite, cts.Token));
            return true;
        } catch (OperationCanceledException) { return false; } catch (Exception ex) { CongregationDirectoryManager.Desktop.Shell.Services.CdmTrace.Warn("MonthlyReportImportView", "Suppressed exception", ex); return false; }
    }

    private async Task OpenFilesAsync(MonthlyReportFluentPickPanel panel)
    {
        var xlsx = await StorageProviderAppFilePicker.OpenFilesAsync(panel.Owner, ExcelPickerFilter.ReportXlsx);
        // Nothing happens if the picker returned no files or the DataContext is no longer the
        // import view model.
        if (xlsx.Count == 0 || DataContext is not HistoricalMonthAuditViewModel vm)
        {
            return;
        }

        var paths = new List<string>(xlsx.Count);
        foreach (var file in xlsx)
        {
            var path = file.TryGetLocalPath();
            // Files without a local path each raise a warning toast and are skipped. The remaining
            // paths are still imported.
            if (string.IsNullOrWhiteSpace(path))
            {
                CongregationDirectoryManager.Desktop.Shell.ViewModels.ShellToastPump.Publish(new CongregationDirectoryManager.Desktop.Shell.ViewModels.ToastMessage(CongregationDirectoryManager.Core.Localization.Strings.NeedLocalFile, CongregationDirectoryManager.Core.Shared.AppIcon.Warning, null, CongregationDirectoryManager.Core.Contracts.FeedbackTone.Warning));
                continue;
            }

            paths.Add(path);
        }

        // AddPathsAsync is called only when at least one local path survived.
        if (paths.Count > 0)
        {
            await vm.AddPathsAsync(paths);
        }
    }

    /// <summary>
    /// async void because it is a routed event handler. The view model is read before awaiting, so
    /// a DataContext change during extraction still adds to the earlier view model.
    /// </summary>
    private async void OnDrop(object? sender, DragEventArgs e)
    {
        if (DataContext is not HistoricalMonthAuditViewModel vm)
        {
            return;
        }

        // Only local paths whose file kind is recognised are kept. If nothing remains, the drop is
        // ignored.
        var paths = await StorageProviderAppFilePicker.ExtractLocalPathsAsync(
            e.DataTransfer.GetItems(DataFormat.File),
            localPath => ReportFileTypeDetector.Detect(localPath) != ReportFileKind.Unknown);
        if (paths.Count > 0)
        {
            await vm.AddPathsAsync(paths);
        }
    }

    private void OnSectionPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(MonthlyReportFileSectionViewModel.IsSelected)) return;
        // Nothing changes while the selection still equals the snapshot. IsSectionComingSoon
        // becomes true only when the section was selected at attach and is now deselected.
        if (_vmRef is not null && _vmIsBulk == _vmRef.Files.IsSelected) return;
        if (_vmRef is { } vm) vm.IsSectionComingSoon = _vmIsBulk && !vm.Files.IsSelected;
    }

    private void OnSectionCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
    if (_vmRef is not { } vm) return;

    // IsSectionEmpty follows the row count on every collection change. An empty section also
    // clears IsSectionComingSoon.
    vm.IsSectionEmpty = vm.Files.Rows.Count == 0;
    if (vm.IsSectionEmpty)
    {
      vm.IsSectionComingSoon = false;
    }
  }

    private void OnRunFinished()
    {
        // Checked in this order, so a done flow navigates even if a cancel or error flag is also
        // set. If none apply, nothing happens.
        if (_autoNavFlow?.IsDone == true)
        {
            _ = _autoNavFlow.NavigateToDoneAsync();
        }
        else if (_autoNavFlow?.IsCancelled == true)
        {
            _ = (_autoNavFlow.ParentNavigation?.ShowWithoutMigrationAsync());
        }
        else if (_autoNavFlow?.HasImportError == true)
        {
            _autoNavFlow.SetError();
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

        var hideMatched = new CheckBox { Margin = new Thickness(16, 0, 0, 0) };
        hideMatched.Bind(ToggleButton.IsCheckedProperty, new Binding("HideMatchedRows") { Mode = BindingMode.TwoWay });
        hideMatched.Bind(ContentControl.ContentProperty, new Binding("HideMatchedRowsLabel"));
        Grid.SetColumn(hideMatched, 1);
        grid.Children.Add(hideMatched);

        grid.Children.Add(LinkButton(Strings.ExpandAllAction, "ExpandAllCommand", 3));
        grid.Children.Add(LinkSeparator(4));
        grid.Children.Add(LinkButton(Strings.CollapseAllAction, "CollapseAllCommand", 5));
        grid.Children.Add(LinkSeparator(6));
        grid.Children.Add(LinkButton(Strings.Clear, "ClearCommand", 7));

        toolbar.Child = grid;
        return toolbar;
    }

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
        var separator = new TextBlock { Text = "·", VerticalAlignment = VerticalAlignment.Center };
        separator.Classes.Add("contact-linkbtn-sep");
        Grid.SetColumn(separator, column);
        return separator;
    }

    private Border BuildFooter()
    {
        var footer = new Border();
        footer.Classes.Add("mri-footer");
        DockPanel.SetDock(footer, Dock.Bottom);
        footer.Bind(IsVisibleProperty, new Binding("HasRows"));

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto"),
            VerticalAlignment = VerticalAlignment.Center,
        };

        var counts = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 14 };
        Grid.SetColumn(counts, 0);
        counts.Children.Add(CountPair(Strings.RowsCountLabel, "RowCount", out _));
        counts.Children.Add(CountPair(Strings.ToWriteCountLabel, "ToWriteCount", out _));
        counts.Children.Add(CountPair(Strings.SkippedLabel, "SkippedCount", out _));
        counts.Children.Add(CountPair(Strings.IssuesCountLabel, "IssueCount", out var issues));
        // The issue count is styled warning when there are issues and ok otherwise. The two
        // bindings are complementary, so exactly one class applies.
        issues.BindClass("warning", new Binding("HasIssues"), null);
        issues.BindClass("ok", new Binding("!HasIssues"), null);
        grid.Children.Add(counts);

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
        var pair = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };

        var caption = new TextBlock { Text = label };
        caption.Classes.Add("mri-count");
        pair.Children.Add(caption);

        var colon = new TextBlock { Text = ":" };
        colon.Classes.Add("mri-count");
        pair.Children.Add(colon);

        value = new TextBlock();
        value.Classes.Add("mri-count-num");
        value.Bind(TextBlock.TextProperty, new Binding(valuePath));
        pair.Children.Add(value);

        return pair;
    }

    private StackPanel BuildEmptyState()
    {
        var empty = new StackPanel();
        empty.Classes.Add("mri-empty");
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
        progress.Bind(IsVisibleProperty, new Binding("IsImporting"));

        var percent = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        percent.Classes.Add("wizard-progress-pct");
        // ProgressPercent drives both the label and a bar fixed to the range 0 to 100. Example: 42
        // shows "42%" and fills 42 percent of the bar.
        percent.Bind(TextBlock.TextProperty, new Binding("ProgressPercent") { StringFormat = "{0}%" });
        progress.Children.Add(percent);

        var bar = new ProgressBar { Minimum = 0, Maximum = 100, Width = 360 };
        bar.Bind(RangeBase.ValueProperty, new Binding("ProgressPercent"));
        progress.Children.Add(bar);

        var cancel = new Button { Content = Strings.Cancel, HorizontalAlignment = HorizontalAlignment.Center };
        cancel.Bind(Button.CommandProperty, new Binding("CancelImportCommand"));
        progress.Children.Add(cancel);

        return progress;
    }

    private ScrollViewer BuildRowsView()
    {
        var scroller = new ScrollViewer();
        scroller.Bind(IsVisibleProperty, new Binding("HasRows"));

        var panel = new StackPanel { Margin = new Thickness(24, 14, 24, 20), Spacing = 12 };

        var sections = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(BuildSectionsItemsPanel),
            ItemTemplate = new FuncDataTemplate<MonthlyReportFileSectionViewModel>((_, _) => BuildSectionTemplate()),
        };
        sections.Bind(ItemsControl.ItemsSourceProperty, new Binding("Sections"));
        panel.Children.Add(sections);

        var allMatchedHint = new TextBlock { Text = Strings.AllRowsMatchedHiddenHint };
        allMatchedHint.Classes.Add("contact-field-muted");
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
        scroller.Bind(IsVisibleProperty, new Binding("HasResult"));

        var panel = new StackPanel { Margin = new Thickness(24, 18, 24, 18), Spacing = 14 };

        var cardContent = new StackPanel { Spacing = 4 };

        var intro = new TextBlock { Text = Strings.ImportCompleteIntro };
        intro.Classes.Add("mri-result-intro");
        cardContent.Children.Add(intro);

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
        importNext.Bind(Button.CommandProperty, new Binding("ImportNextCommand"));
        cardContent.Children.Add(importNext);

        var card = new Border { Child = cardContent };
        card.Classes.Add("mri-result-card");
        panel.Children.Add(card);

        scroller.Content = panel;
        return scroller;
    }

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
        value.Bind(TextBlock.TextProperty, new Binding(valuePath));
        Grid.SetColumn(value, 1);
        row.Children.Add(value);

        return row;
    }
}
