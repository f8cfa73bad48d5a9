/*
 * Builds, in code rather than markup, the item templates for the import wizard's directory list
 * and failure list. Each directory row binds to an ImportDirectoryRowViewModel for its include
 * checkbox, path, kind selector, number label and reorder buttons. The reorder buttons take their
 * commands from the nearest UserControl's DataContext and pass the row's own item as the
 * parameter, so moving rows is handled by that outer view model rather than by each row.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Converters;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class ImportWizardView : UserControl
{
    public ImportWizardView()
    {
        InitializeComponent();
        // FuncDataTemplate calls the builder once per realized item, and the lambda ignores the
        // item because every binding inside resolves against the row's DataContext.
        DirectoryList.ItemTemplate = new FuncDataTemplate<ImportDirectoryRowViewModel>((_, _) => BuildDirectoryRow());
        FailList.ItemTemplate = new FuncDataTemplate<ImportFailureRow>((_, _) => BuildFailItem());
    }

    private static Control BuildDirectoryRow()
    {
        var row = new Border();
        row.Classes.Add("wizard-dir-row");
        // Toggles the "skipped" style class as IsSkipped changes, so styles can restyle skipped
        // rows without a separate template.
        row.BindClass("skipped", new Binding("IsSkipped"), null);

        // Four columns: a 64-pixel checkbox, the path filling the remaining width, a 120-pixel
        // kind selector and a 140-pixel number and reorder area.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("64,*,120,140"),
            ColumnSpacing = 8,
        };
        row.Child = grid;

        var includeBox = new CheckBox
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(includeBox, 0);
        // TwoWay writes the user's tick back to IsIncluded, which also drives whether the kind
        // selector is enabled.
        includeBox.Bind(CheckBox.IsCheckedProperty, new Binding("IsIncluded") { Mode = BindingMode.TwoWay });
        AutomationProperties.SetName(includeBox, Strings.ImportMenuAction);
        ToolTip.SetTip(includeBox, Strings.SkipFolderTooltip);
        grid.Children.Add(includeBox);

        var pathText = new TextBlock();
        Grid.SetColumn(pathText, 1);
        pathText.Classes.Add("wizard-dir-path");
        pathText.Bind(TextBlock.TextProperty, new Binding("Path"));
        grid.Children.Add(pathText);

        var kindBox = new ComboBox
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
        };
        Grid.SetColumn(kindBox, 2);
        kindBox.Bind(InputElement.IsEnabledProperty, new Binding("IsIncluded"));
        // The converter maps Kind to a position in this ComboBox, so the two items added below
        // must stay in the order its indices assume.
        kindBox.Bind(ComboBox.SelectedIndexProperty, new Binding("Kind") { Converter = DirectoryKindToIndexConverter.Instance });
        AutomationProperties.SetName(kindBox, Strings.DirectoryTypeAutomationName);
        kindBox.Items.Add(new ComboBoxItem { Content = Strings.DirectoryKindGroup });
        kindBox.Items.Add(new ComboBoxItem { Content = Strings.Inactive });
        grid.Children.Add(kindBox);

        var orderGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 4,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(orderGrid, 3);
        grid.Children.Add(orderGrid);

        var numberText = new TextBlock();
        Grid.SetColumn(numberText, 0);
        numberText.Classes.Add("wizard-dir-number-label");
        numberText.Bind(TextBlock.TextProperty, new Binding("NumberLabel"));
        orderGrid.Children.Add(numberText);

        var reorderPanel = new StackPanel
        {
            Orientation = Orientation.Vertical,
            Spacing = 2,
        };
        Grid.SetColumn(reorderPanel, 1);
        // CanReorder hides the whole reorder panel, while CanMoveUp and CanMoveDown only disable a
        // single button, for example at the first or last row.
        reorderPanel.Bind(Visual.IsVisibleProperty, new Binding("CanReorder"));
        reorderPanel.Children.Add(CreateReorderButton("CanMoveUp", "MoveUpCommand", Strings.MoveUpAction, AppIcon.ChevronUp));
        reorderPanel.Children.Add(CreateReorderButton("CanMoveDown", "MoveDownCommand", Strings.MoveDownAction, AppIcon.ChevronDown));
        orderGrid.Children.Add(reorderPanel);

        return row;
    }

    private static Button CreateReorderButton(string isEnabledPath, string commandName, string label, AppIcon icon)
    {
        var button = new Button();
        button.Classes.Add("wizard-dir-reorder-btn");
        button.Bind(InputElement.IsEnabledProperty, new Binding(isEnabledPath));
        // The row's DataContext is the item, not the view model that owns the move commands, so
        // the binding climbs to the enclosing UserControl and reads the named command from its
        // DataContext.
        button.Bind(Button.CommandProperty, new Binding("DataContext." + commandName)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
        });
        // An empty Binding passes the row's own DataContext, telling the shared command which row
        // to move.
        button.Bind(Button.CommandParameterProperty, new Binding());
        AutomationProperties.SetName(button, label);
        ToolTip.SetTip(button, label);

        var fluentIcon = new FluentIcon { Icon = icon };
        fluentIcon.Classes.Add("icon-12");
        button.Content = fluentIcon;

        return button;
    }
}
