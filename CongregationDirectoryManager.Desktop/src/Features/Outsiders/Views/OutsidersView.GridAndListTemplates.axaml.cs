/*
 * Builds the Avalonia control trees for the outsiders view's grid cells and list items in code.
 * Each control binds by property name to the item it is realised for. CreateDeadlineCellTemplate
 * wraps BuildDeadlineCell in a data template, so every realised row gets its own fresh tree.
 * BuildListItem and BuildNameCell return their trees directly. The list item passes each of its
 * two periods to a shared pill template found as a resource, and the name cell's edit button takes
 * its command from the enclosing UserControl's data context.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.Outsiders.Views;

public partial class OutsidersView : UserControl
{
    private partial class GridAndListBuilders
    {
        public static object CreateDeadlineCellTemplate(IServiceProvider p)
        {
            // Each realised item gets a fresh control tree from BuildDeadlineCell; the template takes
            // OutsiderPeriodViewModel items.
            return new FuncDataTemplate<OutsiderPeriodViewModel>((_, _) => (Control)BuildDeadlineCell(p));
        }

        public static object BuildDeadlineCell(IServiceProvider p)
        {
            var deadline = new StackPanel();
            deadline.Classes.Add("out-grid-deadline");
            // The tooltip is bound on the whole panel, so hovering anywhere in the cell shows
            // DeadlineTooltip.
            deadline.Bind(ToolTip.TipProperty, new Binding("DeadlineTooltip"));

            var overdueIcon = new FluentIcon();
            deadline.Children.Add(overdueIcon);
            overdueIcon.Classes.Add("out-overdue-icon");
            overdueIcon.Classes.Add("icon-14");
            overdueIcon.Icon = AppIcon.Warning;
            // The warning icon is visible only while the item's IsOverdue is true.
            overdueIcon.Bind(Visual.IsVisibleProperty, new Binding("IsOverdue"));

            var deadlineText = new TextBlock();
            deadline.Children.Add(deadlineText);
            deadlineText.Classes.Add("out-grid-deadline-text");
            // The same IsOverdue flag also toggles the "is-overdue" style class on the text, so
            // styles can restyle the date in step with the warning icon.
            deadlineText.BindClass("is-overdue", new Binding("IsOverdue"), null);
            deadlineText.Bind(TextBlock.TextProperty, new Binding("DeadlineText"));

            var manualIcon = new FluentIcon();
            deadline.Children.Add(manualIcon);
            manualIcon.Classes.Add("status-manual");
            manualIcon.Classes.Add("icon-12");
            manualIcon.Icon = AppIcon.Edit;
            // The edit icon appears only when DeadlineManual is true, marking a deadline that was
            // set by hand.
            manualIcon.Bind(Visual.IsVisibleProperty, new Binding("DeadlineManual"));

            return deadline;
        }

        public static object BuildListItem(IServiceProvider p)
        {
            var item = new StackPanel
            {
                Margin = new Thickness(2, 2, 2, 2)
            };

            var name = new TextBlock();
            item.Children.Add(name);
            name.Classes.Add("out-list-name");
            name.Bind(TextBlock.TextProperty, new Binding("FullName"));

            var pills = new StackPanel();
            item.Children.Add(pills);
            pills.Classes.Add("out-list-pills");

            var firstPill = new ContentControl();
            pills.Children.Add(firstPill);
            firstPill.Bind(ContentControl.ContentProperty, new Binding("Period1"));
            // GetResourceObservable resolves "OutsiderPillTemplate" from this control's place in
            // the tree, so the template is found once the pill is attached and follows any change
            // to that resource; Period1 becomes the content it renders.
            firstPill.Bind(ContentControl.ContentTemplateProperty, firstPill.GetResourceObservable("OutsiderPillTemplate"));

            var secondPill = new ContentControl();
            pills.Children.Add(secondPill);
            secondPill.Bind(ContentControl.ContentProperty, new Binding("Period2"));
            // The second pill uses the same template, with Period2 as its content.
            secondPill.Bind(ContentControl.ContentTemplateProperty, secondPill.GetResourceObservable("OutsiderPillTemplate"));

            return item;
        }

        public static object BuildNameCell(IServiceProvider p)
        {
            var person = new Grid();
            person.Classes.Add("out-grid-person");
            // The name column takes all the remaining width, and the edit button's column is sized
            // to the button.
            person.ColumnDefinitions = new ColumnDefinitions("*,Auto");

            var info = new StackPanel();
            person.Children.Add(info);
            Grid.SetColumn(info, 0);

            var name = new TextBlock();
            info.Children.Add(name);
            name.Classes.Add("out-grid-name");
            name.Bind(TextBlock.TextProperty, new Binding("FullName"));

            var sub = new TextBlock();
            info.Children.Add(sub);
            sub.Classes.Add("out-grid-sub");
            sub.Bind(TextBlock.TextProperty, new Binding("SummaryLine"));

            var editButton = new Button();
            person.Children.Add(editButton);
            Grid.SetColumn(editButton, 1);
            editButton.Classes.Add("out-link");
            // The tooltip is a plain string read from Strings when the cell is built, not a
            // binding.
            ToolTip.SetTip(editButton, Strings.OutsidersEditPerson);
            // The cell's own data context is the row item, so the command is looked up on the
            // nearest ancestor UserControl's DataContext instead.
            editButton.Bind(Button.CommandProperty, new Binding("DataContext.EditPersonCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(UserControl)
                }
            });

            var editIcon = new FluentIcon();
            editButton.Content = editIcon;
            editIcon.Classes.Add("icon-12");
            editIcon.Icon = AppIcon.Edit;

            return person;
        }
    }
}
