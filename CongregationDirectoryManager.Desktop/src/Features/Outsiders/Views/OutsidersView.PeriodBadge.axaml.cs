/*
 * Builds the data template that draws each OutsiderPeriodViewModel in OutsidersView as a status
 * pill. CreatePeriodTemplate wraps CreatePeriodBadge in a FuncDataTemplate, so a new badge is
 * built for each item. The badge's bindings name no source, so they resolve against that item as
 * DataContext.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.Outsiders.Views;
public partial class OutsidersView : UserControl
{
    private static IDataTemplate CreatePeriodTemplate()
    {
        // Both arguments are ignored because the item reaches the controls through DataContext;
        // the generic type means the template only matches OutsiderPeriodViewModel items.
        return new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => CreatePeriodBadge());
    }

    private static Control CreatePeriodBadge()
    {
        var badge = new Border
        {
            Classes = { "status-badge", "out-pill" }
        };
        // Each status flag toggles its own class independently, with BindClass adding the class
        // while the bound value is true, so the pill's colour depends on which flags the view
        // model sets.
        badge.BindClass("s-good", new Binding(nameof(OutsiderPeriodViewModel.IsDone)), null);
        badge.BindClass("s-avg", new Binding(nameof(OutsiderPeriodViewModel.IsPending)), null);
        badge.BindClass("s-below", new Binding(nameof(OutsiderPeriodViewModel.IsOverdue)), null);
        badge.BindClass("s-limited", new Binding(nameof(OutsiderPeriodViewModel.IsFailed)), null);
        // Unlike the manual marker's fixed text, this tooltip is bound, so it can differ for each
        // period.
        badge[!ToolTip.TipProperty] = new Binding(nameof(OutsiderPeriodViewModel.PillTooltip));

        // The manual marker stays hidden unless DeadlineManual is true. It is hit-test visible
        // so hovering it shows its own fixed tooltip.
        badge.Child = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            Children =
            {
                new TextBlock { [!TextBlock.TextProperty] = new Binding(nameof(OutsiderPeriodViewModel.PillPrefix)) },
                new FluentIcon
                {
                    Classes = { "icon-12" },
                    [!FluentIcon.IconProperty] = new Binding(nameof(OutsiderPeriodViewModel.StatusIcon))
                },
                new TextBlock { [!TextBlock.TextProperty] = new Binding(nameof(OutsiderPeriodViewModel.PillDate)) },
                new FluentIcon
                {
                    Classes = { "status-manual", "icon-12" },
                    Icon = AppIcon.Edit,
                    [!Visual.IsVisibleProperty] = new Binding(nameof(OutsiderPeriodViewModel.DeadlineManual)),
                    IsHitTestVisible = true,
                    [ToolTip.TipProperty] = Strings.OutsidersManualDeadlineTooltip
                }
            }
        };

        return badge;
    }
}
