/*
 * Builds one row of a yearly attendance list in code: a bordered grid with a month label in a
 * stretching first column and three count cells to its right. Each cell is tied to the row's data
 * context through compiled bindings made by CreateBinding. The three counts share one visibility
 * binding. A no-data label bound to the negated form of that path covers their columns when they
 * are hidden.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Features.MeetingAttendance.Views;

public partial class MeetingAttendanceView : UserControl
{
    private partial class XamlClosure_6
    {
        public static object Build_10(IServiceProvider serviceProvider)
        {
            var monthText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            // Column 0 is the star column, so the month name takes whatever width the count
            // columns leave.
            Grid.SetColumn(monthText, 0);
            // This one-property path reads the month value, and the converter then turns it into
            // the displayed text.
            var monthBinding = CreateBinding(false, CompiledAvaloniaXaml.XamlIlHelpers.eee());
            monthBinding.Converter = OrdinalToMonthNameConverter.Instance;
            monthText.Bind(TextBlock.TextProperty, monthBinding);

            var firstCount = new TextBlock
            {
                Classes = { "att-year-num" },
                Width = 70d
            };
            Grid.SetColumn(firstCount, 1);
            // Each count reads a two-step path: the same first property, then that count's own
            // property.
            firstCount.Bind(TextBlock.TextProperty,
                CreateBinding(false, CompiledAvaloniaXaml.XamlIlHelpers.eeh(), CompiledAvaloniaXaml.XamlIlHelpers.ecm()));
            // All three counts bind visibility to the same path, so they appear and disappear
            // together.
            firstCount.Bind(Visual.IsVisibleProperty,
                CreateBinding(false, CompiledAvaloniaXaml.XamlIlHelpers.eeh(), CompiledAvaloniaXaml.XamlIlHelpers.eek()));

            var secondCount = new TextBlock
            {
                Classes = { "att-year-num" },
                Width = 80d
            };
            Grid.SetColumn(secondCount, 2);
            secondCount.Bind(TextBlock.TextProperty,
                CreateBinding(false, CompiledAvaloniaXaml.XamlIlHelpers.eeh(), CompiledAvaloniaXaml.XamlIlHelpers.ecp()));
            secondCount.Bind(Visual.IsVisibleProperty,
                CreateBinding(false, CompiledAvaloniaXaml.XamlIlHelpers.eeh(), CompiledAvaloniaXaml.XamlIlHelpers.eek()));

            var thirdCount = new TextBlock
            {
                Classes = { "att-year-num" },
                Width = 56d
            };
            Grid.SetColumn(thirdCount, 3);
            var thirdBinding = CreateBinding(false, CompiledAvaloniaXaml.XamlIlHelpers.eeh(), CompiledAvaloniaXaml.XamlIlHelpers.ecy());
            // When the third value is null, the cell shows a dash instead of staying empty.
            thirdBinding.TargetNullValue = "—";
            thirdCount.Bind(TextBlock.TextProperty, thirdBinding);
            thirdCount.Bind(Visual.IsVisibleProperty,
                CreateBinding(false, CompiledAvaloniaXaml.XamlIlHelpers.eeh(), CompiledAvaloniaXaml.XamlIlHelpers.eek()));

            var noDataText = new TextBlock
            {
                Classes = { "att-blank" },
                Text = Strings.MeetingNoData
            };
            Grid.SetColumn(noDataText, 1);
            // Spanning columns 1 to 3 puts the label in the area the three counts occupy.
            Grid.SetColumnSpan(noDataText, 3);
            // Passing true negates the shared path, so this label shows only when the counts'
            // visibility value is false.
            noDataText.Bind(Visual.IsVisibleProperty,
                CreateBinding(true, CompiledAvaloniaXaml.XamlIlHelpers.eeh(), CompiledAvaloniaXaml.XamlIlHelpers.eek()));

            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                },
                Margin = new Thickness(12d, 6d, 12d, 6d),
                Children = { monthText, firstCount, secondCount, thirdCount, noDataText }
            };

            return new Border
            {
                Classes = { "att-year-row" },
                Child = grid
            };
        }

        /// <summary>
        /// Builds a compiled binding that reads the given properties in order, each through a
        /// property-changed accessor so the target updates when a value along the chain changes.
        /// When negate is set, a Not step is added before them.
        /// </summary>
        private static CompiledBindingExtension CreateBinding(bool negate, params IPropertyInfo[] properties)
        {
            var builder = new CompiledBindingPathBuilder();
            if (negate)
            {
                builder = builder.Not();
            }

            foreach (var property in properties)
            {
                // Each property is appended after the previous one, so the argument order is the
                // path order, read from the data context inward.
                builder = builder.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
            }

            return new CompiledBindingExtension(builder.Build());
        }
    }
}
