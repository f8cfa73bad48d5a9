/*
 * Builds, in code, the item templates for this panel's lists: chips that wrap, read-only field
 * values, editable phone and email rows with a remove button, and label/value rows. Each template
 * is one static instance, but its factory runs for every item and creates fresh controls bound to
 * that item. The remove buttons find their commands by name on the DataContext of the nearest
 * enclosing UserControl, so that view model must expose RemovePhoneCommand and RemoveEmailCommand.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class PersonalDataPanel : Avalonia.Controls.UserControl
{
    private static readonly FuncTemplate<Panel?> ChipsPanelTemplate =
        new(() => new WrapPanel());

    /// <summary>
    /// Each chip is a Border with the "chip" style class. Its right and bottom margins of 6 leave a
    /// gap between chips as the WrapPanel flows them onto new lines.
    /// </summary>
    private static readonly FuncDataTemplate<object> ChipTemplate =
        new((_, _) =>
        {
            var text = new TextBlock();
            // An empty Binding targets the item itself, not one of its properties, so the item is
            // shown as a whole.
            text.Bind(TextBlock.TextProperty, new Binding());

            var chip = new Border
            {
                Margin = new Thickness(0, 0, 6, 6),
                Child = text
            };
            chip.Classes.Add("chip");
            return chip;
        });

    private static readonly FuncDataTemplate<object> FieldValueTemplate =
        new((_, _) => BuildFieldValue());

    private static readonly FuncDataTemplate<object> SecondFieldValueTemplate =
        new((_, _) => BuildFieldValue());

    /// <summary>
    /// Phone rows get the extra "phone-input" class on top of "cd-input". Email rows get only
    /// "cd-input".
    /// </summary>
    private static readonly FuncDataTemplate<object> PhoneRowTemplate =
        new((_, _) => BuildRemovableEntryRow(
            Strings.PhonePlaceholder,
            "RemovePhoneCommand",
            Strings.RemovePhoneNumber,
            "cd-input",
            "phone-input"));

    private static readonly FuncDataTemplate<object> EmailRowTemplate =
        new((_, _) => BuildRemovableEntryRow(
            Strings.EmailPlaceholder,
            "RemoveEmailCommand",
            Strings.RemoveEmail,
            "cd-input"));

    /// <summary>
    /// Items need Label and Value properties. The star column lets the label take the remaining
    /// width, and the Auto column keeps the value sized to its content on the right.
    /// </summary>
    private static readonly FuncDataTemplate<object> LabeledValueRowTemplate =
        new((_, _) =>
        {
            var row = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                Margin = new Thickness(0, 3, 0, 3)
            };

            var label = new TextBlock();
            Grid.SetColumn(label, 0);
            label.Classes.Add("kv-label");
            label.Bind(TextBlock.TextProperty, new Binding("Label"));
            row.Children.Add(label);

            var value = new TextBlock();
            Grid.SetColumn(value, 1);
            value.Classes.Add("kv-value-plain");
            value.Bind(TextBlock.TextProperty, new Binding("Value"));
            row.Children.Add(value);

            return row;
        });

    private static TextBlock BuildFieldValue()
    {
        var text = new TextBlock();
        text.Classes.Add("field-value");
        text.Bind(TextBlock.TextProperty, new Binding());
        return text;
    }

    private static Grid BuildRemovableEntryRow(
        string placeholder,
        string removeCommandName,
        string removeLabel,
        params string[] inputClasses)
    {
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(0, 0, 0, 8)
        };

        var input = new TextBox();
        Grid.SetColumn(input, 0);
        foreach (var inputClass in inputClasses)
        {
            input.Classes.Add(inputClass);
        }
        input.Margin = new Thickness(0, 0, 8, 0);
        // TwoWay sends each edit back to the item's Value property.
        input.Bind(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
        input.Watermark = placeholder;
        row.Children.Add(input);

        var removeButton = new Button();
        Grid.SetColumn(removeButton, 1);
        removeButton.Classes.Add("icon-remove");
        // The row's own DataContext is the entry, so the binding walks up to the nearest
        // UserControl and reads the command from that control's DataContext by name.
        removeButton.Bind(Button.CommandProperty, new Binding("DataContext." + removeCommandName)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        });
        // Passes the row's entry as the parameter, so the command knows which entry to remove.
        removeButton.Bind(Button.CommandParameterProperty, new Binding());
        // The button shows only an icon, so the same label serves as its accessible name and its
        // tooltip.
        AutomationProperties.SetName(removeButton, removeLabel);
        ToolTip.SetTip(removeButton, removeLabel);
        removeButton.Content = new FluentIcon { Icon = AppIcon.Delete };
        row.Children.Add(removeButton);

        return row;
    }
}
