/*
 * Shows a modal overlay that gathers scanned pages and completes with the path the session
 * reports, or with null when the user backs out. ShowAsync subscribes to the session's Completed
 * event inside the overlay factory and unsubscribes once the overlay task finishes. Build creates
 * one TaskCompletionSource, which it shares with the Cancel button, so the first of Completed or
 * Cancel decides the result. Every binding in the surface resolves against the session, which is
 * set as the surface's DataContext. When the result is null, ShowAsync runs the session's
 * CancelCommand after the overlay closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using FluentIcon = CongregationDirectoryManager.Desktop.Controls.FluentIcon;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Modal dialog collecting scanned pages for a new document.
/// </summary>
internal static class ScanDialog
{
    /// <summary>
    /// Shows the dialog over <paramref name="owner"/>; completes with the path reported
    /// by <paramref name="session"/>, or <c>null</c> when the dialog was cancelled.
    /// </summary>
    public static async Task<string?> ShowAsync(Window owner, ScanSessionViewModel session)
    {
        // Both arguments are required, because the session is subscribed to and bound to before
        // anything is shown.
        ArgumentNullException.ThrowIfNull(owner);
        ArgumentNullException.ThrowIfNull(session);

        // The handler is kept outside the factory lambda so it can be detached after the await. It
        // stays null if the factory never ran, and then there is nothing to detach.
        Action<string>? onCompleted = null;
        var result = await WindowDialogService.ShowOverlayAsync<string?>(owner, null, tcs =>
        {
            // TrySetResult lets only the first outcome count: a Completed event arriving after
            // Cancel, or a second Completed, is ignored.
            onCompleted = path => tcs.TrySetResult(path);
            session.Completed += onCompleted;
            return Build(session, tcs);
        });

        // Detaching here stops a later Completed event from this session from reaching a task that
        // has already finished.
        if (onCompleted is not null)
        {
            session.Completed -= onCompleted;
        }

        if (result is null)
        {
            // Closing with the window/Escape counts as cancel: drop any scanned pages.
            session.CancelCommand.Execute(null);
        }

        return result;
    }

    /// <summary>
    /// Builds a three-row sheet: the title, a scrolling body and a footer. All the string-based
    /// bindings are resolved once the session becomes the surface's DataContext at the end.
    /// </summary>
    private static WindowDialogService.DialogParts Build(ScanSessionViewModel session,
        TaskCompletionSource<string?> tcs)
    {
        // --- Intro text ---
        var txIntro = new TextBlock { Text = Strings.DocumentScanIntro };
        txIntro.Classes.Add("dialog-body");
        txIntro.TextWrapping = TextWrapping.Wrap;

        // --- Busy indicator (spinner + text) ---
        var txBusy = new TextBlock { Text = Strings.DocumentScanBusy };
        txBusy.Classes.Add("doc-scan-busy-text");
        txBusy.TextWrapping = TextWrapping.Wrap;
        var busyPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10
        };
        busyPanel.Children.Add(BuildSpinner());
        busyPanel.Children.Add(txBusy);
        // The busy panel follows IsScanning, while the status text below follows IsIdle, so the
        // two swap places during a scan.
        busyPanel.Bind(Visual.IsVisibleProperty, new Avalonia.Data.Binding("IsScanning"));

        // --- Status text ---
        var txCount = new TextBlock();
        txCount.Classes.Add("doc-scan-count");
        txCount.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("StatusText"));
        txCount.Bind(Visual.IsVisibleProperty, new Avalonia.Data.Binding("IsIdle"));

        // --- Inline error ---
        var txError = new TextBlock
        {
            Classes = { "doc-scan-error" },
            TextWrapping = TextWrapping.Wrap
        };
        txError.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("ErrorText"));
        txError.Bind(Visual.IsVisibleProperty, new Avalonia.Data.Binding("HasError"));

        // --- Page thumbnails ---
        var gallery = new ItemsControl
        {
            Classes = { "doc-scan-pages" },
            ItemsPanel = new FuncTemplate<Panel?>(() => new WrapPanel { Orientation = Orientation.Horizontal }),
            ItemTemplate = new FuncDataTemplate<ScannedPageViewModel>((_, _) => BuildThumb())
        };
        gallery.Bind(ItemsControl.ItemsSourceProperty, new Avalonia.Data.Binding("Pages"));

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        actions.Children.Add(BuildScanButton());
        actions.Children.Add(BuildRemoveButton());

        var txHint = new TextBlock { Text = Strings.DocumentScanAdfHint };
        txHint.Classes.Add("dialog-field-hint");
        txHint.TextWrapping = TextWrapping.Wrap;

        // --- Scrollable content area ---
        var content = new StackPanel { Spacing = 10 };
        content.Children.Add(txIntro);
        content.Children.Add(busyPanel);
        content.Children.Add(txCount);
        content.Children.Add(txError);
        content.Children.Add(gallery);
        content.Children.Add(actions);
        content.Children.Add(txHint);

        // With horizontal scrolling disabled, the WrapPanel is measured against the dialog's
        // width, so thumbnails wrap onto new rows instead of stretching into one long line.
        var scroll = new ScrollViewer
        {
            Content = content,
            HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto
        };

        // --- Footer: Finish (primary) + Cancel ---
        var footer = WindowDialogService.FooterBand(BuildFooter(tcs));

        var title = new TextBlock
        {
            Text = Strings.DocumentScanDialogTitle
        };
        title.Classes.Add("dialog-title");

        // The Auto rows keep their natural height and the star row takes the rest. A long list of
        // pages therefore scrolls in the middle while the title and footer stay in view.
        var grid = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,*,Auto"),
            RowSpacing = 16
        };
        Grid.SetRow(title, 0);
        Grid.SetRow(scroll, 1);
        Grid.SetRow(footer, 2);
        grid.Children.Add(title);
        grid.Children.Add(scroll);
        grid.Children.Add(footer);

        var surface = new Border
        {
            Child = grid
        };
        surface.Classes.Add("dialog-surface");
        surface.Classes.Add("doc-dialog");
        surface.DataContext = session;

        // actions.Children[0] is the scan button, because it is added to actions first; reordering
        // the action buttons changes which control is passed here.
        return new WindowDialogService.DialogParts(surface, actions.Children[0], null);
    }

    private static Button BuildScanButton()
    {
        var labelText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        labelText.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("ScanButtonText"));

        var button = new Button { Classes = { "doc-scan-btn" } };
        var content = new StackPanel { Classes = { "icon-label" } };
        content.Children.Add(new FluentIcon { Icon = AppIcon.Scan });
        content.Children.Add(labelText);
        button.Content = content;
        button.Bind(Button.CommandProperty, new Avalonia.Data.Binding("ScanPageCommand"));
        return button;
    }

    private static Button BuildRemoveButton()
    {
        var button = new Button { Classes = { "doc-scan-btn", "danger" } };
        var content = new StackPanel { Classes = { "icon-label" } };
        content.Children.Add(new FluentIcon { Icon = AppIcon.TrashCan });
        content.Children.Add(new TextBlock
        {
            Text = Strings.DocumentScanRemoveLast,
            VerticalAlignment = VerticalAlignment.Center
        });
        button.Content = content;
        button.Bind(Button.CommandProperty, new Avalonia.Data.Binding("RemoveLastCommand"));
        // The remove button is hidden rather than disabled when CanRemoveLast is false.
        button.Bind(Visual.IsVisibleProperty, new Avalonia.Data.Binding("CanRemoveLast"));
        return button;
    }

    private static Control BuildFooter(TaskCompletionSource<string?> tcs)
    {
        // Primary action (Enter): Finish.
        var finish = new Button { Classes = { "accent" }, IsDefault = true };
        finish.HorizontalAlignment = HorizontalAlignment.Stretch;
        finish.HorizontalContentAlignment = HorizontalAlignment.Center;
        // Finish does not complete the dialog itself; its command runs on the session, and the
        // result arrives only through the Completed subscription made in ShowAsync.
        finish.Bind(ContentControl.ContentProperty, new Avalonia.Data.Binding("FinishButtonText"));
        finish.Bind(Button.CommandProperty, new Avalonia.Data.Binding("FinishCommand"));

        // Secondary action (Esc): the overlay completes with null and the caller
        // drops any already-collected pages.
        var cancel = new Button { Content = Strings.Cancel, IsCancel = true };
        cancel.HorizontalAlignment = HorizontalAlignment.Stretch;
        cancel.HorizontalContentAlignment = HorizontalAlignment.Center;
        // Cancel is enabled only while the session is idle, so this button cannot abandon the
        // dialog in the middle of a scan.
        cancel.Bind(InputElement.IsEnabledProperty, new Avalonia.Data.Binding("IsIdle"));
        // Completing with null makes ShowAsync run the session's CancelCommand once the overlay
        // has closed.
        cancel.Click += (_, _) => tcs.TrySetResult(null);

        return WindowDialogService.TwoButtonFooter(finish, cancel);
    }

    private static Control BuildThumb()
    {
        var glyph = new FluentIcon { Icon = AppIcon.Document, Classes = { "doc-scan-thumb-glyph" } };
        var frame = new Border
        {
            Classes = { "doc-scan-thumb" },
            Child = glyph
        };

        var label = new TextBlock { Classes = { "doc-scan-thumb-no" } };
        // Bound per item, so each thumbnail shows its own page's Label.
        label.Bind(TextBlock.TextProperty, new Avalonia.Data.Binding("Label"));

        return new StackPanel
        {
            Classes = { "doc-scan-thumb-item" },
            Spacing = 2,
            Children = { frame, label }
        };
    }

    /// <summary>
    /// The spinner is only two bordered layers stacked in one grid cell; its look and any motion
    /// come from the style classes.
    /// </summary>
    private static Control BuildSpinner()
    {
        var track = new Border { Classes = { "doc-scan-spinner-track" } };
        var hole = new Border { Classes = { "doc-scan-spinner-hole" } };
        var spinner = new Grid { Classes = { "doc-scan-spinner" } };
        spinner.Children.Add(track);
        spinner.Children.Add(hole);
        return spinner;
    }
}
