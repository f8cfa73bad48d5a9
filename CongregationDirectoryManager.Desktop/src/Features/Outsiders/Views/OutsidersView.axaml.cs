/*
 * Builds the outsiders screen in code: the constructor loads the AXAML root and then lays out the
 * view, and the static factories return FuncDataTemplates that create fresh controls for each
 * item. Row templates bind against an OutsiderRowViewModel, while the OutGrid cell templates bind
 * against an OutsiderPeriodViewModel's Elders, Responsible, ContactDate, HasResult and
 * AdditionalInfo. Period cells reach those cell templates by resource key through BuildCell, so a
 * template must be registered under each key the cells ask for.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Features.Outsiders.Views;

public partial class OutsidersView : UserControl
{
    /// <summary>
    /// Code-behind for the outsiders screen; the paired AXAML file is the bare root and
    /// InitializeLayout builds the layout in code.
    /// </summary>
    public OutsidersView()
    {
        // Must run first so named controls from the AXAML exist before use.
        InitializeComponent();
        InitializeLayout();
    }

    private static IDataTemplate CreateOutsiderPeriodCardTemplate() =>
        new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => BuildPeriodCard());

    private static IDataTemplate CreateOutsiderListItemTemplate() =>
        new FuncDataTemplate<OutsiderRowViewModel>((_, _) => (Control)GridAndListBuilders.BuildListItem(null!));

    private static IDataTemplate CreateNameCellTemplate() =>
        new FuncDataTemplate<OutsiderRowViewModel>((_, _) => (Control)GridAndListBuilders.BuildNameCell(null!));

    /// <summary>A table cell showing one period of the row through the shared cell template.</summary>
    private IDataTemplate CreatePeriodCellTemplate(int period, string templateKey) =>
        new FuncDataTemplate<OutsiderRowViewModel>((_, _) =>
            BuildCell(period == ContactWindow.Period2 ? SecondaryRowPath : PrimaryRowPath, templateKey));

    private static IDataTemplate CreateOutGridDeadlineCell() => (IDataTemplate)GridAndListBuilders.CreateDeadlineCellTemplate(null!);

    private static IDataTemplate CreateOutGridResponsibleCell() =>
        new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) =>
        {
            var elders = new ComboBox
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ItemTemplate = new FuncDataTemplate<ElderOption>((_, _) => BuildElderOption())
            };
            elders.Bind(ItemsControl.ItemsSourceProperty, new Binding("Elders"));
            // TwoWay writes the chosen elder back to Responsible, and the current Responsible only
            // shows as selected when it equals one of the Elders items.
            elders.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("Responsible") { Mode = BindingMode.TwoWay });
            return elders;
        });

    /// <summary>
    /// The segments appear in the fixed order none, succeeded, failed, and each gets its own style
    /// class and the result property name handed to ResultSegment.
    /// </summary>
    private static IDataTemplate CreateOutGridResultCell() =>
        new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => new Border
        {
            Classes = { "filter-segmented", "out-compact" },
            VerticalAlignment = VerticalAlignment.Center,
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children =
                {
                    ResultSegment("result-none", "ResultIsNotAttempted", AppIcon.Circle, ""),
                    ResultSegment("result-ok", "ResultIsSucceeded", AppIcon.CheckmarkCircle, ""),
                    ResultSegment("result-fail", "ResultIsFailed", AppIcon.DismissCircle, ""),
                }
            }
        });

    private static IDataTemplate CreateOutGridDateCell() =>
        new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) =>
        {
            // The custom pattern shows a two-digit day, a two-digit month and a four-digit year
            // separated by dots, whatever the system culture.
            var date = new CalendarDatePicker
            {
                SelectedDateFormat = CalendarDatePickerFormat.Custom,
                CustomDateFormatString = "dd.MM.yyyy"
            };
            date.Bind(CalendarDatePicker.SelectedDateProperty, new Binding("ContactDate") { Mode = BindingMode.TwoWay });
            // The picker stays disabled while HasResult is false, so a contact date can only be
            // picked once a result exists.
            date.Bind(IsEnabledProperty, new Binding("HasResult"));
            return date;
        });

    private static IDataTemplate CreateOutGridNotesCell() =>
        new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) =>
        {
            var notes = new TextBox { Watermark = Strings.OutsidersContactNotesPlaceholder };
            notes.Classes.Add("cd-input");
            // With LostFocus, the text is pushed to AdditionalInfo only when the box loses focus,
            // not on every keystroke.
            notes.Bind(TextBox.TextProperty, new Binding("AdditionalInfo")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });
            return notes;
        });

    private static Control BuildElderOption()
    {
        var name = new TextBlock();
        // Using nameof keeps this path in step with ElderOption.DisplayName if that property is
        // renamed.
        name.Bind(TextBlock.TextProperty, new Binding(nameof(ElderOption.DisplayName)));
        return name;
    }
}
