/*
 * Builds in code the visual tree for one imported report row: a twelve-column grid of cell editors
 * above a collapsible detail panel, with every value bound by name to properties of the row's data
 * context. Build_3 assembles the root stack, the grid, a status dot, a ComboBox, the checkbox and
 * text-box cells, an issue button and the detail border. CreateCellCheckBox and CreateCellTextBox
 * build the repeated cells in one shared pattern. Style classes such as skipped, ready, blocked,
 * cell-warn and cell-conflict are switched on and off by boolean bindings, so the look of each
 * state lives in styles outside this code.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class MonthlyReportImportView : UserControl
{
    private partial class XamlClosure_48
    {
        public static object Build_3(IServiceProvider serviceProvider)
        {
            var root = new StackPanel { Spacing = 0 };

            var row = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("30,*,52,62,46,62,62,120,62,62,160,34")
            };
            row.Classes.Add("mri-row");
            // With a null converter the class is present only while IsSkipped is true.
            row.BindClass("skipped", new Binding("IsSkipped"), null);
            root.Children.Add(row);

            var dot = new Ellipse();
            Grid.SetColumn(dot, 0);
            dot.Classes.Add("mri-dot");
            dot.BindClass("ready", new Binding("IsReady"), null);
            // The ready and blocked classes are bound separately, so nothing here stops both from
            // being set at once.
            dot.BindClass("blocked", new Binding("IsBlocked"), null);
            row.Children.Add(dot);

            var publisher = new ComboBox
            {
                Margin = new Thickness(0, 0, 8, 0),
                ItemTemplate = new FuncDataTemplate<MonthlyReportActionOption>((_, _) => (Control)Build_4(serviceProvider))
            };
            Grid.SetColumn(publisher, 1);
            publisher.Classes.Add("mri-cell");
            publisher.Bind(ItemsControl.ItemsSourceProperty, new Binding("ActionOptions"));
            // TwoWay binding writes the user's pick back to SelectedAction. This control is not
            // bound to IsEditable, so it stays usable when the other cells are disabled.
            publisher.Bind(ComboBox.SelectedItemProperty, new Binding("SelectedAction", BindingMode.TwoWay));
            AutomationProperties.SetName(publisher, Strings.MrColPublisher);
            row.Children.Add(publisher);

            // The last two flags of each text cell are numeric and flagsWarnings; the remarks cell
            // is the only one with both false.
            row.Children.Add(CreateCellCheckBox(2, "Participated", Strings.MrColParticipated));
            row.Children.Add(CreateCellTextBox(3, "StudiesCell", "StudiesText", Strings.MrColStudies, true, true));
            row.Children.Add(CreateCellCheckBox(4, "Auxiliary", Strings.MrColAux));
            row.Children.Add(CreateCellTextBox(5, "HoursCell", "HoursText", Strings.MrColHours, true, true));
            row.Children.Add(CreateCellTextBox(6, "OtherActivityCell", "OtherActivityText", Strings.MrColOtherActivity, true, true));
            row.Children.Add(CreateCellTextBox(7, "OtherActivityDescriptionCell", "OtherActivityDescriptionText", Strings.MrColOtherActivityDescription, false, true));
            row.Children.Add(CreateCellTextBox(8, "IllnessCell", "IllnessText", Strings.MrColIllness, true, true));
            row.Children.Add(CreateCellTextBox(9, "VacationCell", "VacationText", Strings.MrColVacation, true, true));
            row.Children.Add(CreateCellTextBox(10, "RemarksCell", "RemarksText", Strings.MrColRemarks, false, false));

            var issueButton = new Button
            {
                Content = new FluentIcon { Icon = AppIcon.WarningTriangle }
            };
            Grid.SetColumn(issueButton, 11);
            issueButton.Classes.Add("mri-issue-btn");
            issueButton.Bind(Button.CommandProperty, new Binding("ShowIssuesCommand"));
            // Visible under the same condition that sets the dot's blocked class.
            issueButton.Bind(Visual.IsVisibleProperty, new Binding("IsBlocked"));
            issueButton.Bind(ToolTip.TipProperty, new Binding("IssueSummary"));
            row.Children.Add(issueButton);

            var detail = new Border();
            detail.Classes.Add("mri-detail");
            // Sits below the grid in the zero-spacing root stack and takes up no space unless
            // IsExpanded is true.
            detail.Bind(Visual.IsVisibleProperty, new Binding("IsExpanded"));
            root.Children.Add(detail);

            var detailPanel = new StackPanel { Spacing = 5 };
            detail.Child = detailPanel;

            var hint = new TextBlock { Text = Strings.SelectPublisherRowHint };
            hint.Classes.Add("mri-issue-note");
            hint.Bind(Visual.IsVisibleProperty, new Binding("NeedsPublisherSelection"));
            detailPanel.Children.Add(hint);

            var fields = new ItemsControl
            {
                ItemsPanel = new FuncTemplate<Panel?>(() => (Panel?)Build_5(serviceProvider)),
                ItemTemplate = new FuncDataTemplate<MonthlyReportFieldViewModel>((_, _) => (Control)Build_6(serviceProvider))
            };
            fields.Bind(ItemsControl.ItemsSourceProperty, new Binding("Fields"));
            detailPanel.Children.Add(fields);

            var issues = new ItemsControl
            {
                ItemTemplate = new FuncDataTemplate<string>((_, _) => (Control)Build_7(serviceProvider))
            };
            issues.Bind(ItemsControl.ItemsSourceProperty, new Binding("Issues"));
            // Hidden whenever HasIssueMessages is false, even if Issues has entries.
            issues.Bind(Visual.IsVisibleProperty, new Binding("HasIssueMessages"));
            detailPanel.Children.Add(issues);

            return root;
        }

        private static CheckBox CreateCellCheckBox(int column, string checkedPath, string automationName)
        {
            var checkBox = new CheckBox();
            Grid.SetColumn(checkBox, column);
            checkBox.Classes.Add("mri-cell-check");
            // Every checkbox cell turns off together when the row's IsEditable is false.
            checkBox.Bind(InputElement.IsEnabledProperty, new Binding("IsEditable"));
            checkBox.Bind(CheckBox.IsCheckedProperty, new Binding(checkedPath, BindingMode.TwoWay));
            AutomationProperties.SetName(checkBox, automationName);
            return checkBox;
        }

        /// <summary>
        /// cellPath names a sub-object that exposes HasWarning, HasConflict and ToolTip, while
        /// textPath names the string property being edited.
        /// </summary>
        private static TextBox CreateCellTextBox(int column, string cellPath, string textPath, string automationName, bool numeric, bool flagsWarnings)
        {
            var textBox = new TextBox();
            Grid.SetColumn(textBox, column);
            textBox.Bind(InputElement.IsEnabledProperty, new Binding("IsEditable"));
            textBox.Classes.Add("mri-cell");
            if (numeric)
            {
                textBox.Classes.Add("num");
            }

            if (flagsWarnings)
            {
                textBox.BindClass("cell-warn", new Binding(cellPath + ".HasWarning"), null);
            }

            // The conflict class is bound for every text cell, but the warning class and tooltip
            // only when flagsWarnings is set, so the remarks cell shows conflicts and nothing
            // else.
            textBox.BindClass("cell-conflict", new Binding(cellPath + ".HasConflict"), null);

            if (flagsWarnings)
            {
                textBox.Bind(ToolTip.TipProperty, new Binding(cellPath + ".ToolTip"));
            }

            // LostFocus pushes the text to the source only when the cell loses focus, so typing
            // "1" then "2" writes "12" once instead of twice.
            textBox.Bind(TextBox.TextProperty, new Binding(textPath, BindingMode.TwoWay)
            {
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });
            // The localized column header serves as the accessible name, because the cells in a
            // row carry no visible label.
            AutomationProperties.SetName(textBox, automationName);
            return textBox;
        }
    }
}
