/*
 * Builds the columns of an outsider-period grid in code and sizes a stats bar beneath it to the
 * grid's estimated total column width. The constructor loads the markup, looks up the grid and the
 * bar, replaces any existing columns with five code-defined ones bound to OutsiderPeriodViewModel
 * properties, and then calls UpdateLayout. UpdateLayout runs once after a dispatcher post and
 * again whenever the items source reports a collection change.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.Outsiders.Views;

public partial class OutsidersView : UserControl
{
    /// <summary>
    /// Both controls are resolved by name from the loaded markup, so the constructor fails if
    /// "Grid" or "StatsBar" is missing.
    /// </summary>
    private readonly DataGrid grid;
    private readonly Border statsBar;

    public OutsidersView()
    {
        // Loading must come first because Get can only find named controls once the markup has
        // built them.
        AvaloniaXamlLoader.Load(this);
        grid = this.Get<DataGrid>("Grid");
        statsBar = this.Get<Border>("StatsBar");

        // Clearing leaves only the columns added below, whatever the markup declared.
        grid.Columns.Clear();
        grid.Columns.Add(new DataGridTextColumn {
            Header = Strings.Number, Binding = CompileBinding("ElderIndex"),
            Width = new DataGridLength(1, DataGridLengthUnitType.Auto), MinWidth = 40, IsReadOnly = true
        });
        // The cell shows the elder's name as text, and editing swaps in a combo box whose two-way
        // SelectedElder binding changes the row's elder.
        grid.Columns.Add(new DataGridTemplateColumn {
            Header = Strings.ElderName, Width = new DataGridLength(1, DataGridLengthUnitType.Star), MinWidth = 160,
            CellTemplate = new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => new TextBlock { [!TextBlock.TextProperty] = XamlHelpers.CreateStringBinding("ElderName"), Classes = { "cell-text" }, Margin = new Avalonia.Thickness(8, 0, 8, 0) }),
            CellEditingTemplate = new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => new ComboBox {
                Classes = { "out-grid-combo" },
                [!ItemsControl.ItemsSourceProperty] = XamlHelpers.CreateStringBinding("AvailableElders"),
                [!SelectingItemsControl.SelectedItemProperty] = XamlHelpers.CreateStringBinding<ElderOption?>("SelectedElder", BindingMode.TwoWay),
                ItemTemplate = new FuncDataTemplate<ElderOption>((_, _) => new TextBlock { [!TextBlock.TextProperty] = XamlHelpers.CreateStringBinding("Name"), Margin = new Avalonia.Thickness(6, 4) })
            })
        });
        grid.Columns.Add(new DataGridTemplateColumn {
            Header = Strings.OverdueAt, Width = new DataGridLength(1.2, DataGridLengthUnitType.Star), MinWidth = 180,
            CellTemplate = new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => {
                var text = new TextBlock { Classes = { "cell-text" }, Margin = new Avalonia.Thickness(8, 0, 8, 0), [!TextBlock.TextProperty] = XamlHelpers.CreateStringBinding("OverdueAt") };
                // The overdue style class follows IsOverdue, so overdue rows stand out without
                // extra code.
                text.BindClass("st-overdue", XamlHelpers.CreateStringBinding("IsOverdue"), null);
                return text;
            }),
            CellEditingTemplate = new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => {
                var cdp = new CalendarDatePicker { Classes = { "out-grid-date" }, [!CalendarDatePicker.SelectedDateProperty] = XamlHelpers.CreateStringBinding<System.DateTime?>("PlannedFor", BindingMode.TwoWay), SelectedDateFormat = CalendarDatePickerFormat.Custom, CustomDateFormatString = "dd.MM.yyyy" };
                // The converter disables the picker only when IsLocked is exactly true, so a false
                // or null value leaves the date editable.
                cdp.Bind(InputElement.IsEnabledProperty, XamlHelpers.CreateStringBinding("IsLocked", v => v is not true));
                return cdp;
            })
        });
        // The column is read-only, so the radio buttons in the normal cell template are the only
        // way to set the result; each button binds two-way to one IsResult flag.
        grid.Columns.Add(new DataGridTemplateColumn {
            Header = Strings.Result, Width = new DataGridLength(1, DataGridLengthUnitType.Auto), MinWidth = 200, IsReadOnly = true,
            CellTemplate = new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => {
                var container = new Border { Classes = { "out-grid-cell" } };
                container.BindClass("st-overdue", XamlHelpers.CreateStringBinding("IsOverdue"), null);
                var outer = new Border { Classes = { "filter-segmented", "out-compact" }, VerticalAlignment = VerticalAlignment.Center, Child = new StackPanel { Orientation = Orientation.Horizontal,
                    Children = {
                        new RadioButton { Classes = { "filter-segment", "result-none" }, [!ToggleButton.IsCheckedProperty] = XamlHelpers.CreateStringBinding("IsResultNotAttempted", BindingMode.TwoWay), [ToolTip.TipProperty] = Strings.OutsidersResultNotAttempted, Content = new FluentIcon { Classes = { "icon-14" }, Icon = Core.Shared.AppIcon.CheckBox } },
                        new RadioButton { Classes = { "filter-segment", "result-ok" }, [!ToggleButton.IsCheckedProperty] = XamlHelpers.CreateStringBinding("IsResultWitnessed", BindingMode.TwoWay), [ToolTip.TipProperty] = Strings.OutsidersResultSucceeded, Content = new FluentIcon { Classes = { "icon-14" }, Icon = Core.Shared.AppIcon.SubscriptionCheck } },
                        new RadioButton { Classes = { "filter-segment", "result-fail" }, [!ToggleButton.IsCheckedProperty] = XamlHelpers.CreateStringBinding("IsResultNotInterested", BindingMode.TwoWay), [ToolTip.TipProperty] = Strings.OutsidersResultFailed, Content = new FluentIcon { Classes = { "icon-14" }, Icon = Core.Shared.AppIcon.FaceSad } }
                    } } };
                container.Child = outer;
                return container;
            })
        });
        grid.Columns.Add(new DataGridTemplateColumn {
            Header = Strings.NoteLabel, Width = new DataGridLength(2, DataGridLengthUnitType.Star), MinWidth = 220,
            CellTemplate = new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => new TextBlock { Classes = { "cell-text" }, [!TextBlock.TextProperty] = XamlHelpers.CreateStringBinding("ResultNote"), Margin = new Avalonia.Thickness(8, 0, 8, 0) }),
            CellEditingTemplate = new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => new TextBox { Classes = { "cd-input", "out-grid-notes" }, Watermark = Strings.OutsidersContactNotes, [!TextBox.TextProperty] = XamlHelpers.CreateStringBinding("ResultNote", BindingMode.TwoWay, UpdateSourceTrigger.LostFocus) })
        });

        // The subscription is made only if the items source present now raises change
        // notifications.
        if (grid.ItemsSource is INotifyCollectionChanged items)
            items.CollectionChanged += (_, _) => UpdateLayout();
        // Posting defers the first measurement until the dispatcher runs it, which gives layout a
        // chance to fill in ActualWidth.
        Dispatcher.UIThread.Post(() => UpdateLayout());
    }

    private void UpdateLayout()
    {
        double total = 0;
        foreach (var col in grid.Columns)
        {
            // Absolute columns use their real width, auto columns a finite positive MaxWidth or
            // else 200, and star columns 0. For example, with no finite MaxWidth on the two auto
            // columns, they count 200 each and the three star columns count 150 each, for a total
            // of 850.
            double w = col.Width.IsAbsolute ? col.ActualWidth : (col.Width.IsAuto ? (col.MaxWidth > 0 && double.IsFinite(col.MaxWidth) ? col.MaxWidth : 200) : 0);
            // Any column left at zero or below, including every star column, counts as 150 so it
            // still adds to the total.
            if (w <= 0) w = 150;
            total += w;
        }
        // The bar takes the summed width so it lines up with the estimated column span.
        statsBar.Width = total;
    }
}
