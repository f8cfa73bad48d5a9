/*
 * Connects the view model's inmate ministry events to shell navigation, builds each row of the
 * inmate table in code, and opens prison resources with an optional switch to the latest approved
 * edition. OnAttachedToVisualTree subscribes the events and records the view model in a field so
 * the same instance is not subscribed twice. BuildInmateRow and CreateCell are static; their
 * bindings resolve against whatever inmate object becomes the row's DataContext. The row's edit
 * button reaches back to the hosting UserControl's view model for its command.
 * ActivateResource_Click reads the resource from the clicked button's Tag and reports each of the
 * three caught exception types as a modal or a warning toast.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Models;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Messages;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

/// <summary>
/// Prison Facilities workspace: a searchable directory of correctional
/// locations and the inmates ministered to there.
/// </summary>
public partial class PrisonFacilitiesView : UserControl
{
    public PrisonFacilitiesView() => InitializeComponent();

    /// <summary>
    /// Null until a PrisonFacilitiesViewModel first arrives in OnAttachedToVisualTree; compared by
    /// reference, not by value.
    /// </summary>
    private PrisonFacilitiesViewModel? _subscribedViewModel;

    // ── Inmate ministry (second table) ────────────────────────────────
    protected override void OnAttachedToVisualTree(VisualTreeEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        // A DataContext assigned after attachment is not picked up here until the control is
        // attached again.
        if (DataContext is not PrisonFacilitiesViewModel vm) return;
        // A view model is subscribed only once, so re-attaching the same view navigates once.
        if (ReferenceEquals(vm, _subscribedViewModel)) return;
        _subscribedViewModel = vm;
        // The ministry request passes its argument whole to PrisonMinistryPage, while the edit
        // request passes only the inmate's Id to its page.
        vm.InmateMinistryRequested += r => ShellMessages.RequestNavigation(new PrisonMinistryPage(r));
        vm.InmateEditRequested += inmate => ShellMessages.RequestNavigation(new PrisonFacilityInmateMinistryPage(inmate.Id));
    }

    /// <summary>Builds one row of the inmate ministry table.</summary>
    internal static Control BuildInmateRow()
    {
        // The returned Border is the row root; its is-out class is switched on and off by the
        // row's IsOut value.
        var row = new Border();
        row.Classes.Add("pr-row-divider");
        row.BindClass("is-out", new Binding("IsOut"), null);
        ToolTip.SetTip(row, Strings.PrisonRowTooltip);

        // The eight columns match cell indexes 0 to 7: column 1 is a fixed 50 for age, Auto fits
        // the edit button, and the star columns split the remaining width by ratio. With 9 stars
        // in total, the name column gets 1.8/9, or 20%, of that width.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("1.8*,50,1.4*,1.2*,1.4*,1.4*,1.8*,Auto")
        };
        grid.Classes.Add("pr-table-row");
        row.Child = grid;

        var name = CreateCell(0, "Name", wrap: true);
        name.Classes.Add("pr-cell-name");
        grid.Children.Add(name);

        grid.Children.Add(CreateCell(1, "Age", wrap: false));
        grid.Children.Add(CreateCell(2, "FacilityName", wrap: true));

        // A Border rather than a plain cell so it can carry the three status classes; each is
        // bound on its own, so more than one can apply at once.
        var status = new Border { HorizontalAlignment = HorizontalAlignment.Left };
        Grid.SetColumn(status, 3);
        status.Classes.Add("pr-status");
        status.BindClass("pr-st-interested", new Binding("IsInterested"), null);
        status.BindClass("pr-st-publisher", new Binding("IsPublisher"), null);
        status.BindClass("pr-st-baptized", new Binding("IsBaptized"), null);
        var statusText = new TextBlock();
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        status.Child = statusText;
        grid.Children.Add(status);

        grid.Children.Add(CreateCell(4, "MinisteredBy", wrap: true));

        var state = CreateCell(5, "CustodyText", wrap: false);
        state.BindClass("pr-state-out", new Binding("IsOut"), null);
        grid.Children.Add(state);

        // Note text is not wrapped; the full text of the latest note is shown as the cell's
        // tooltip instead.
        var note = CreateCell(6, "Note", wrap: false);
        note.Classes.Add("pr-cell-note");
        note.Bind(ToolTip.TipProperty, new Binding("LatestNote.Text"));
        grid.Children.Add(note);

        var edit = new Button
        {
            VerticalAlignment = VerticalAlignment.Center,
            Content = new FluentIcon { Icon = AppIcon.Edit }
        };
        Grid.SetColumn(edit, 7);
        edit.Classes.Add("icon-edit");
        // The row's DataContext is the inmate, so the command is found on the DataContext of the
        // nearest ancestor UserControl. The empty-path binding below passes the inmate itself as
        // the parameter.
        edit.Bind(Button.CommandProperty, new Binding("DataContext.EditInmateCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        });
        edit.Bind(Button.CommandParameterProperty, new Binding());
        ToolTip.SetTip(edit, Strings.PrisonInmateEditTooltip);
        grid.Children.Add(edit);

        return row;
    }

    /// <summary>
    /// Places a TextBlock in the given column and binds its Text to the property path; only wrap
    /// true sets wrapping, other cells keep the default.
    /// </summary>
    private static TextBlock CreateCell(int column, string path, bool wrap)
    {
        var cell = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(cell, column);
        cell.Bind(TextBlock.TextProperty, new Binding(path));
        if (wrap)
        {
            cell.TextWrapping = TextWrapping.Wrap;
        }
        return cell;
    }

    private async void ActivateResource_Click(object sender, RoutedEventArgs e)
    {
        // Clicks from anything other than a Button whose Tag holds a PrisonFacilityResource are
        // ignored without feedback.
        if (sender is not Button button || button.Tag is not PrisonFacilityResource resource)
        {
            return;
        }
        if (DataContext is not PrisonFacilitiesViewModel viewModel)
        {
            ShellMessages.ToastError(Strings.PrisonResourceOpenFailed);
            return;
        }
        try
        {
            // The latest edition opens directly. Otherwise the user chooses between Cancel and the
            // accented default choice, which carries OkId.
            if (viewModel.IsLatestEdition(resource))
            {
                await viewModel.OpenResourceAsync(resource);
                ShellMessages.ToastText(Strings.PrisonResourceOpenStarted);
                return;
            }
            var choices = new[]
            {
                ModalChoice.Cancel,
                new ModalChoice(
                    Strings.PrisonUseLatestEditionButton,
                    ModalChoice.OkId,
                    IsAccent: true,
                    IsDefault: true,
                    ColorRole: AppColorRole.Accent)
            };
            var choice = await ModalDialog.ShowAsync(new ModalRequest(
                ModalKind.Choice,
                Strings.PrisonResourceNotLatestTitle,
                string.Format(
                    Strings.PrisonResourceNotLatestMessageFormat,
                    resource.Edition,
                    resource.ApprovedEdition), choices));
            // Only a confirmed choice continues; Cancel or closing the dialog ends here with no
            // message.
            if (!ModalResults.IsConfirmed(choice))
            {
                return;
            }
            var opened = await viewModel.OpenLatestEditionAsync(resource);
            // Null means no latest edition could be opened, which is reported as information
            // rather than as an error.
            if (opened is null)
            {
                ShellMessages.ToastInformation(Strings.PrisonResourceFallbackUnavailable);
                return;
            }
            ShellMessages.ToastText(string.Format(
                Strings.PrisonResourceOpenedLatestEditionFormat,
                opened.Edition));
        }
        catch (InvalidOperationException ex)
        {
            // Shows a blocking error dialog with the exception message. The two asset exceptions
            // below instead raise warning toasts that carry diagnostic text and the approved
            // source URL.
            await ModalDialog.ShowAsync(ModalKind.Error, Strings.PrisonResourceOpenFailed, ex.Message);
        }
        catch (ApprovedAssetUnavailableException ex)
        {
            ShellMessages.ToastWarning(
                ApprovedAssetUnavailableException.UserMessage,
                ex.ToString(),
                ex.ApprovedSourceUrl);
        }
        catch (ApprovedAssetProcessException ex)
        {
            ShellMessages.ToastWarning(
                ex.UserMessage,
                ex.DiagnosticMessage,
                ex.ApprovedSourceUrl);
        }
    }

    /// <summary>Tooltip text for the edition cell: source and date checked.</summary>
    internal static string EditionTooltip(string? source, DateTime verifiedUtc)
    {
        // A default DateTime stands for no verification date and gives an empty date, so the
        // format still receives two arguments; any other value keeps only the year, month and day.
        var date = verifiedUtc == default
            ? string.Empty
            : verifiedUtc.ToString("yyyy-MM-dd");
        return string.Format(Strings.PrisonEditionTooltipFormat, source, date);
    }
}
