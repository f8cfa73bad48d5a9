/*
 * Builds the control trees for four cell templates in code: a segmented participation selector, an
 * hours cell that swaps between an edit box and a dash, a plain edit box, and a centered check
 * box. Each builder creates a context from the service provider and makes its root the
 * intermediate root. It then opens initialization and pushes each element as the current parent
 * while that element's properties, bindings and children are set. Finally it pops parents and ends
 * initialization in reverse order. Every compiled binding is resolved the same way: set the
 * context's target property, call ProvideValue, clear the target, then bind the result to the
 * element. The selector and the plain edit box share one enable path, so they enable and disable
 * together.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Converters;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class ServiceReportPanel : UserControl
{
    private partial class XamlClosure_18
    {
        /// <summary>
        /// Returns a border that holds three buttons. The buttons act as one selector over
        /// ServiceParticipation: each highlights itself against the same source value and sends its
        /// own enum value through the same command.
        /// </summary>
        public static object Build_7(IServiceProvider serviceProvider)
        {
            // The context carries the parent stack and the target property that ProvideValue
            // reads, so it has to exist before any binding below is resolved.
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new Border();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            var border = (Border)root;
            context.PushParent(border);
            border.Classes.Add("service-toggle");

            // When this value is false, the border is disabled. Because Avalonia inherits
            // effective enablement, all three buttons inside are disabled with it.
            var isEnabledBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwb(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            // The target must be set before ProvideValue and cleared right after. Otherwise the
            // next binding would be resolved against a stale target.
            context.ProvideTargetProperty = InputElement.IsEnabledProperty;
            var providedIsEnabled = isEnabledBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            border.Bind(InputElement.IsEnabledProperty, (BindingBase)providedIsEnabled);

            var stackPanel = new StackPanel();
            ((ISupportInitialize)stackPanel).BeginInit();
            // The panel is attached to the border before it is pushed, so it already has its place
            // in the tree while its children are built.
            border.Child = stackPanel;
            context.PushParent(stackPanel);
            stackPanel.Orientation = Orientation.Horizontal;

            // No data segment
            var noDataButton = new Button();
            ((ISupportInitialize)noDataButton).BeginInit();
            stackPanel.Children.Add(noDataButton);
            context.PushParent(noDataButton);
            noDataButton.Classes.Add("service-segment");
            // All three buttons bind this same path through EnumToBoolConverter, each with its own
            // enum value as parameter. The 'active' class on a button follows the converter's
            // result for the current value against that button's parameter.
            var noDataActiveBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwe(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            noDataActiveBinding.Converter = EnumToBoolConverter.Instance;
            noDataActiveBinding.ConverterParameter = ServiceParticipation.Absent;
            // Style classes are targeted by the string "class:active" rather than by a property
            // object, which matches the BindClass call below.
            context.ProvideTargetProperty = "class:active";
            var providedNoDataActive = noDataActiveBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            StyledElementExtensions.BindClass(noDataButton, "active", (BindingBase)providedNoDataActive, null);
            // All three buttons bind one command from the same path. The CommandParameter set
            // afterwards tells that command which participation value was picked.
            var noDataCommandBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = Button.CommandProperty;
            var providedNoDataCommand = noDataCommandBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            noDataButton.Bind(Button.CommandProperty, (BindingBase)providedNoDataCommand);
            // This matches the converter parameter above, so clicking this button sends the same
            // value that makes it show as active. For example, clicking here sends Absent, and the
            // button is highlighted when the converter reports a match for Absent.
            noDataButton.CommandParameter = ServiceParticipation.Absent;
            // This button shows a plain dash as text, whereas the other two buttons show an icon.
            noDataButton.Content = "—";
            ToolTip.SetTip(noDataButton, Strings.NoDataTooltip);
            // The pop mirrors the push made when this button was added, and it comes before
            // EndInit so the parent stack is back on the panel for the next button.
            context.PopParent();
            ((ISupportInitialize)noDataButton).EndInit();

            // Participated segment
            var participatedButton = new Button();
            ((ISupportInitialize)participatedButton).BeginInit();
            stackPanel.Children.Add(participatedButton);
            context.PushParent(participatedButton);
            participatedButton.Classes.Add("service-segment");
            var participatedActiveBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwe(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            participatedActiveBinding.Converter = EnumToBoolConverter.Instance;
            participatedActiveBinding.ConverterParameter = ServiceParticipation.Participated;
            context.ProvideTargetProperty = "class:active";
            var providedParticipatedActive = participatedActiveBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            StyledElementExtensions.BindClass(participatedButton, "active", (BindingBase)providedParticipatedActive, null);
            var participatedCommandBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = Button.CommandProperty;
            var providedParticipatedCommand = participatedCommandBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            participatedButton.Bind(Button.CommandProperty, (BindingBase)providedParticipatedCommand);
            participatedButton.CommandParameter = ServiceParticipation.Participated;
            ToolTip.SetTip(participatedButton, Strings.ParticipatedTooltip);
            var participatedIcon = new FluentIcon();
            ((ISupportInitialize)participatedIcon).BeginInit();
            // The icon is assigned as content before its Icon value is set. Both steps happen
            // inside the icon's own init block, so the icon finishes initializing with its value
            // in place.
            participatedButton.Content = participatedIcon;
            participatedIcon.Icon = AppIcon.Participated;
            ((ISupportInitialize)participatedIcon).EndInit();
            context.PopParent();
            ((ISupportInitialize)participatedButton).EndInit();

            // Not submitted segment
            var notSubmittedButton = new Button();
            ((ISupportInitialize)notSubmittedButton).BeginInit();
            stackPanel.Children.Add(notSubmittedButton);
            context.PushParent(notSubmittedButton);
            notSubmittedButton.Classes.Add("service-segment");
            // The extra notSubmitted class lets styles treat this button differently from the
            // other two, on top of the shared service-segment and active classes.
            notSubmittedButton.Classes.Add("notSubmitted");
            var notSubmittedActiveBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwe(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            notSubmittedActiveBinding.Converter = EnumToBoolConverter.Instance;
            notSubmittedActiveBinding.ConverterParameter = ServiceParticipation.NotSubmitted;
            context.ProvideTargetProperty = "class:active";
            var providedNotSubmittedActive = notSubmittedActiveBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            StyledElementExtensions.BindClass(notSubmittedButton, "active", (BindingBase)providedNotSubmittedActive, null);
            var notSubmittedCommandBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwg(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = Button.CommandProperty;
            var providedNotSubmittedCommand = notSubmittedCommandBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            notSubmittedButton.Bind(Button.CommandProperty, (BindingBase)providedNotSubmittedCommand);
            notSubmittedButton.CommandParameter = ServiceParticipation.NotSubmitted;
            ToolTip.SetTip(notSubmittedButton, Strings.NotSubmittedTooltip);
            var notSubmittedIcon = new FluentIcon();
            ((ISupportInitialize)notSubmittedIcon).BeginInit();
            notSubmittedButton.Content = notSubmittedIcon;
            notSubmittedIcon.Icon = AppIcon.NotSubmitted;
            ((ISupportInitialize)notSubmittedIcon).EndInit();
            context.PopParent();
            ((ISupportInitialize)notSubmittedButton).EndInit();

            // Pops happen in reverse order of the pushes: first the panel, then the border. This
            // leaves the context stack as it was before this builder began.
            context.PopParent();
            ((ISupportInitialize)stackPanel).EndInit();
            context.PopParent();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Builds a panel that stacks an edit box and a dash in the same space. Their visibility
        /// bindings use the same path, once directly and once negated, so a true value shows the
        /// edit box and hides the dash, and a false value does the reverse.
        /// </summary>
        public static object Build_8(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new Panel();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            var panel = (Panel)root;
            context.PushParent(panel);

            var editBox = new TextBox();
            ((ISupportInitialize)editBox).BeginInit();
            panel.Children.Add(editBox);
            context.PushParent(editBox);
            var textBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwj(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            // Two-way mode makes text typed into the box write back to the source property, not
            // just display it.
            textBinding.Mode = BindingMode.TwoWay;
            context.ProvideTargetProperty = TextBox.TextProperty;
            var providedText = textBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            editBox.Bind(TextBox.TextProperty, (BindingBase)providedText);
            // The box's visibility comes from this path, and the dash below binds the same path
            // through Not().
            var visibleBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwl(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = Visual.IsVisibleProperty;
            var providedVisible = visibleBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            editBox.Bind(Visual.IsVisibleProperty, (BindingBase)providedVisible);
            // The zero border, the background brush and the 8,4 padding make the box sit inside
            // the cell without its usual frame. Build_9 repeats these same values, so the two edit
            // cells look alike.
            editBox.BorderThickness = new Thickness(0d, 0d, 0d, 0d);
            editBox.Background = new ImmutableSolidColorBrush(16777215u);
            editBox.VerticalAlignment = VerticalAlignment.Center;
            editBox.Padding = new Thickness(8d, 4d, 8d, 4d);
            context.PopParent();
            ((ISupportInitialize)editBox).EndInit();

            var dashText = new TextBlock();
            ((ISupportInitialize)dashText).BeginInit();
            panel.Children.Add(dashText);
            context.PushParent(dashText);
            dashText.Classes.Add("cell-dash");
            dashText.Text = "—";
            // Not() inverts the boolean before it reaches IsVisible, which keeps the dash hidden
            // whenever the edit box above is visible.
            var hiddenBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Not().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwl(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = Visual.IsVisibleProperty;
            var providedHidden = hiddenBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            dashText.Bind(Visual.IsVisibleProperty, (BindingBase)providedHidden);
            // The tooltip sits on the dash, so it can only be seen while the edit box is hidden.
            ToolTip.SetTip(dashText, Strings.HoursEditableTooltip);
            context.PopParent();
            ((ISupportInitialize)dashText).EndInit();

            context.PopParent();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Returns a single two-way edit box with no alternate view. Its enable binding uses the
        /// same path as the selector's border in Build_7, so both cells turn on and off together.
        /// </summary>
        public static object Build_9(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new TextBox();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            var textBox = (TextBox)root;
            context.PushParent(textBox);
            var textBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            // Two-way mode sends edits back to the bound source property.
            textBinding.Mode = BindingMode.TwoWay;
            context.ProvideTargetProperty = TextBox.TextProperty;
            var providedText = textBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            textBox.Bind(TextBox.TextProperty, (BindingBase)providedText);
            var isEnabledBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwb(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = InputElement.IsEnabledProperty;
            var providedIsEnabled = isEnabledBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            textBox.Bind(InputElement.IsEnabledProperty, (BindingBase)providedIsEnabled);
            // These layout values are the same as the edit box in Build_8, so the two kinds of
            // text cell share one appearance.
            textBox.BorderThickness = new Thickness(0d, 0d, 0d, 0d);
            textBox.Background = new ImmutableSolidColorBrush(16777215u);
            textBox.VerticalAlignment = VerticalAlignment.Center;
            textBox.Padding = new Thickness(8d, 4d, 8d, 4d);
            context.PopParent();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Returns a check box that is centered in its cell on both axes. Whether it is checked and
        /// whether it shows are bound to two separate paths.
        /// </summary>
        public static object Build_10(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new CheckBox();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            var checkBox = (CheckBox)root;
            context.PushParent(checkBox);
            var isCheckedBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwr(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            // Two-way mode writes each toggle back to the source. IsChecked is a nullable bool, so
            // the bound value can be true, false or null.
            isCheckedBinding.Mode = BindingMode.TwoWay;
            context.ProvideTargetProperty = ToggleButton.IsCheckedProperty;
            var providedIsChecked = isCheckedBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            checkBox.Bind(ToggleButton.IsCheckedProperty, (BindingBase)providedIsChecked);
            // This visibility binding hides the whole check box rather than disabling it, so a
            // hidden cell shows nothing at all.
            var visibleBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.fwt(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
            context.ProvideTargetProperty = Visual.IsVisibleProperty;
            var providedVisible = visibleBinding.ProvideValue(context);
            context.ProvideTargetProperty = null;
            checkBox.Bind(Visual.IsVisibleProperty, (BindingBase)providedVisible);
            checkBox.HorizontalAlignment = HorizontalAlignment.Center;
            checkBox.VerticalAlignment = VerticalAlignment.Center;
            context.PopParent();
            ((ISupportInitialize)root).EndInit();
            return root;
        }
    }
}
