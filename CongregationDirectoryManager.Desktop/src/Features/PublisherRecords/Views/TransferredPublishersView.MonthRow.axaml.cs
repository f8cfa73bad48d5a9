/*
 * Builds one row of a transferred-publishers month table as a six-column grid, with every cell
 * bound by property name to the row's data context. Lock state drives three things at once: a
 * style class, a tooltip and a lock icon beside the month name. The method is static and keeps no
 * state, so each call returns a fresh, independent control tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using static CongregationDirectoryManager.Core.Localization.Strings;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class TransferredPublishersView : UserControl
{
    private static Control BuildMonthRow()
    {
        // The first five columns have fixed pixel widths (200, 90, 70, 60, 80), and the star
        // column takes whatever width remains, so only the remarks column grows or shrinks with
        // the view.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("200,90,70,60,80,*")
        };
        row.Classes.Add("tr-month-row");
        // The "is-locked" class is toggled by IsLocked, which lets styles restyle the whole row.
        row.BindClass("is-locked", new Binding("IsLocked"), null);
        row.Bind(ToolTip.TipProperty, new Binding("LockTooltip"));

        var monthName = new StackPanel();
        Grid.SetColumn(monthName, 0);
        monthName.Classes.Add("tr-month-name");
        var monthText = new TextBlock();
        monthText.Bind(TextBlock.TextProperty, new Binding("MonthLabel"));
        monthName.Children.Add(monthText);
        var lockIcon = new FluentIcon { Icon = AppIcon.Lock };
        lockIcon.Classes.Add("icon-12");
        lockIcon.Bind(Visual.IsVisibleProperty, new Binding("IsLocked"));
        monthName.Children.Add(lockIcon);
        row.Children.Add(monthName);

        // The icon and the text share one cell in a Panel; the Participated and "!Participated"
        // bindings make only one of them visible at a time.
        var shared = new Panel();
        Grid.SetColumn(shared, 1);
        var sharedCheck = new FluentIcon { Icon = AppIcon.Checkmark };
        sharedCheck.Classes.Add("icon-14");
        sharedCheck.Classes.Add("tr-check");
        sharedCheck.Bind(Visual.IsVisibleProperty, new Binding("Participated"));
        shared.Children.Add(sharedCheck);
        var sharedText = new TextBlock();
        sharedText.Classes.Add("tr-center");
        sharedText.Bind(TextBlock.TextProperty, new Binding("ServiceText"));
        sharedText.Bind(Visual.IsVisibleProperty, new Binding("!Participated"));
        shared.Children.Add(sharedText);
        row.Children.Add(shared);

        var bibleStudies = new TextBlock();
        Grid.SetColumn(bibleStudies, 2);
        bibleStudies.Classes.Add("tr-center");
        bibleStudies.Bind(TextBlock.TextProperty, new Binding("BibleStudies"));
        row.Children.Add(bibleStudies);

        // There is no fallback text here, so the cell stays blank when AuxiliaryPioneer is false.
        var pioneerCheck = new FluentIcon { Icon = AppIcon.Checkmark };
        Grid.SetColumn(pioneerCheck, 3);
        pioneerCheck.Classes.Add("icon-14");
        pioneerCheck.Classes.Add("tr-check");
        pioneerCheck.Bind(Visual.IsVisibleProperty, new Binding("AuxiliaryPioneer"));
        row.Children.Add(pioneerCheck);

        var hours = new TextBlock();
        Grid.SetColumn(hours, 4);
        hours.Classes.Add("tr-center");
        hours.Bind(TextBlock.TextProperty, new Binding("Hours"));
        row.Children.Add(hours);

        var remarks = new StackPanel();
        Grid.SetColumn(remarks, 5);
        remarks.Classes.Add("tr-remarks");
        // The fixed localized label appears above the bound remarks only when HasKeptEntry is
        // true.
        var kept = new TextBlock { Text = TransferredKeptEntry };
        kept.Classes.Add("tr-kept");
        kept.Bind(Visual.IsVisibleProperty, new Binding("HasKeptEntry"));
        remarks.Children.Add(kept);
        var remarksText = new TextBlock();
        remarksText.Bind(TextBlock.TextProperty, new Binding("Remarks"));
        remarks.Children.Add(remarksText);
        row.Children.Add(remarks);

        return row;
    }
}
