/*
 * Builds in code the template for each contact row: a grid with two two-way bound text boxes and
 * an icon-only delete button that passes the row's item to a command found on an enclosing
 * UserControl.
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

/// <summary>
/// Panel for a publisher's personal data. Each contact entry is shown as a row
/// with a name, a phone number and a remove button.
/// </summary>
public partial class PersonalDataPanel : UserControl
{
    /// <summary>
    /// The template ignores its data argument; this one static instance builds a fresh grid for
    /// every item, and each row gets its DataContext from the items host.
    /// </summary>
    private static readonly IDataTemplate ContactRowTemplate =
        new FuncDataTemplate<object>((_, _) => BuildContactRow());

    private static Control BuildContactRow()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,8,*,Auto"),
            Margin = new Thickness(0, 0, 0, 8)
        };

        var nameBox = new TextBox
        {
            Watermark = Strings.ColumnFullName
        };
        Grid.SetColumn(nameBox, 0);
        nameBox.Classes.Add("cd-input");
        nameBox.Bind(TextBox.TextProperty, new Binding("Name") { Mode = BindingMode.TwoWay });
        grid.Children.Add(nameBox);

        var phoneBox = new TextBox
        {
            Watermark = Strings.PhoneNumberPlaceholder
        };
        Grid.SetColumn(phoneBox, 2);
        phoneBox.Classes.Add("cd-input");
        phoneBox.Classes.Add("phone-input");
        phoneBox.Bind(TextBox.TextProperty, new Binding("Phone") { Mode = BindingMode.TwoWay });
        grid.Children.Add(phoneBox);

        var removeButton = new Button
        {
            Margin = new Thickness(8, 0, 0, 0),
            Content = new FluentIcon { Icon = AppIcon.Delete }
        };
        Grid.SetColumn(removeButton, 3);
        removeButton.Classes.Add("icon-remove");
        // FindAncestor with UserControl climbs to the nearest UserControl ancestor, so the command
        // is read from that control's DataContext, not from the row item.
        removeButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveEmergencyCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        });
        // An empty Binding yields the row's own DataContext, so the command receives the contact
        // item to remove.
        removeButton.Bind(Button.CommandParameterProperty, new Binding());
        // The button shows only an icon, so the same localized text serves screen readers and the
        // tooltip.
        AutomationProperties.SetName(removeButton, Strings.OutsidersDeletePerson);
        ToolTip.SetTip(removeButton, Strings.OutsidersDeletePerson);
        grid.Children.Add(removeButton);

        return grid;
    }
}
