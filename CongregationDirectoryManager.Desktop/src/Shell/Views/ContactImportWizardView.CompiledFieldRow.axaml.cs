/*
 * Builds one row of the contact import wizard for a single contact field. The row is a
 * three-column Grid holding an apply checkbox, a field label and an inner grid of value views.
 * Every dynamic setting comes from a compiled binding made by the local Bound helper. Those
 * bindings name no source, so they resolve against the data context the row inherits once it is
 * attached. Which value views show is left entirely to the visibility bindings on each element.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using CompiledAvaloniaXaml;
using CongregationDirectoryManager.Core.Localization;
namespace CongregationDirectoryManager.Desktop.Shell.Views
{
    public partial class ContactImportWizardView : UserControl
    {
        private partial class XamlClosure_37
        {
            public static object Build_5(IServiceProvider _)
            {
                // Builds a one-step property path read through an INotifyPropertyChanged accessor,
                // so the view refreshes when the source raises change events. With the Default
                // mode, the target property's own default binding mode applies.
                static CompiledBinding Bound(IPropertyInfo property, BindingMode mode = BindingMode.Default) =>
                    new CompiledBinding(new CompiledBindingPathBuilder()
                        .Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                        .Build())
                    {
                        Mode = mode
                    };

                // Auto fits the checkbox and * takes the remaining width. The fixed 116-pixel
                // middle column keeps labels at the same width in every row, so the value columns
                // line up.
                var field = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,116,*") };
                field.Classes.Add("contact-field");

                var apply = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                field.Children.Add(apply);
                Grid.SetColumn(apply, 0);
                // The TwoWay mode makes ticking the box write the new state back to the source,
                // not just display it.
                apply.Bind(CheckBox.IsCheckedProperty, Bound(XamlIlHelpers.hcx(), BindingMode.TwoWay));
                apply.Bind(CheckBox.IsEnabledProperty, Bound(XamlIlHelpers.hcz()));
                ToolTip.SetTip(apply, Strings.ApplyValueTooltip);

                var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                field.Children.Add(label);
                Grid.SetColumn(label, 1);
                label.Classes.Add("contact-field-label");
                label.Bind(TextBlock.TextProperty, Bound(XamlIlHelpers.hdb()));

                // The 8-pixel column spacing separates the old value, the arrow and the new-value
                // area.
                var values = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*"),
                    ColumnSpacing = 8.0
                };
                field.Children.Add(values);
                Grid.SetColumn(values, 2);

                var oldValue = new TextBlock();
                values.Children.Add(oldValue);
                Grid.SetColumn(oldValue, 0);
                oldValue.Classes.Add("contact-field-old");
                oldValue.Bind(TextBlock.TextProperty, Bound(XamlIlHelpers.hdd()));
                oldValue.Bind(TextBlock.IsVisibleProperty, Bound(XamlIlHelpers.hdf()));

                // Only the arrow's text is fixed. Its visibility has its own binding, separate
                // from the old value's.
                var arrow = new TextBlock { Text = "→" };
                values.Children.Add(arrow);
                Grid.SetColumn(arrow, 1);
                arrow.Classes.Add("contact-field-arrow");
                arrow.Bind(TextBlock.IsVisibleProperty, Bound(XamlIlHelpers.hdh()));

                // The new-value input, the unchanged note and the missing note all occupy column
                // 2. If more than one is visible at once, they draw over each other.
                var newValue = new TextBox();
                values.Children.Add(newValue);
                Grid.SetColumn(newValue, 2);
                newValue.Classes.Add("cd-input");
                newValue.Classes.Add("contact-field-input");
                // BindClass adds the phone-input style class while the bound value is true and
                // removes it when false.
                newValue.BindClass("phone-input", Bound(XamlIlHelpers.hdj()), null);
                // The TwoWay mode sends the user's edits back to the source property.
                newValue.Bind(TextBox.TextProperty, Bound(XamlIlHelpers.hdm(), BindingMode.TwoWay));
                newValue.Bind(TextBox.IsVisibleProperty, Bound(XamlIlHelpers.hdo()));

                var unchanged = new TextBlock
                {
                    Text = Strings.UnchangedLabel,
                    VerticalAlignment = VerticalAlignment.Center
                };
                values.Children.Add(unchanged);
                Grid.SetColumn(unchanged, 2);
                unchanged.Classes.Add("contact-field-muted");
                unchanged.Bind(TextBlock.IsVisibleProperty, Bound(XamlIlHelpers.hdq()));

                var missing = new TextBlock
                {
                    Text = Strings.MissingInSheetLabel,
                    VerticalAlignment = VerticalAlignment.Center
                };
                values.Children.Add(missing);
                Grid.SetColumn(missing, 2);
                missing.Classes.Add("contact-field-muted");
                missing.Bind(TextBlock.IsVisibleProperty, Bound(XamlIlHelpers.hds()));

                return field;
            }
        }
    }
}
