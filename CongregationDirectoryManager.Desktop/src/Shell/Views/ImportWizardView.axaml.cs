/*
 * Builds the import wizard's two-column rows in code as Grids that pair a left label TextBlock
 * with a right value TextBlock, each bound to a property of the row's data context. The public
 * builders choose the property names, formats and converter; CreateLabel and CreateValue attach
 * the style classes and bindings, and CreateRow places the two TextBlocks in their columns.
 */
using Avalonia.Controls;
using Avalonia.Data;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class ImportWizardView : UserControl
{
    /// <summary>
    /// Two-column "kv" rows (label on the left, value on the right) used as
    /// item templates by the import wizard.
    /// </summary>
    private static class KeyValueRowTemplates
    {
        /// <summary>
        /// The format appends an arrow to the bound value, so a CurrentValue of 5 displays as "5
        /// →".
        /// </summary>
        public static Control BuildFirstFieldTransitionRow() =>
            CreateRow(
                CreateLabel(new Binding("FieldName"), isSub: false),
                CreateValue(new Binding("CurrentValue") { StringFormat = "{0} →" }));

        public static Control BuildFirstFieldDetailRow() =>
            CreateRow(
                CreateLabel(new Binding("Name"), isSub: false),
                CreateValue(new Binding("Value")));

        public static Control BuildSecondFieldTransitionRow() =>
            CreateRow(
                CreateLabel(new Binding("FieldName"), isSub: false),
                CreateValue(new Binding("CurrentValue") { StringFormat = "{0} →" }));

        /// <summary>
        /// The label text goes through Strings.VersusFormat, and IsMerged is turned into text by
        /// BoolToMergedLabelConverter; only this row marks its label as sub.
        /// </summary>
        public static Control BuildMergeSummaryRow() =>
            CreateRow(
                CreateLabel(new Binding("Label") { StringFormat = Strings.VersusFormat }, isSub: true),
                CreateValue(new Binding("IsMerged") { Converter = BoolToMergedLabelConverter.Instance }));

        public static Control BuildSecondFieldDetailRow() =>
            CreateRow(
                CreateLabel(new Binding("Name"), isSub: false),
                CreateValue(new Binding("Value")));

        private static Grid CreateRow(TextBlock label, TextBlock value)
        {
            // "*,Auto" lets the value column size to its content while the label takes all
            // remaining width.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            };
            grid.Classes.Add("kv");

            Grid.SetColumn(label, 0);
            grid.Children.Add(label);

            Grid.SetColumn(value, 1);
            grid.Children.Add(value);

            return grid;
        }

        private static TextBlock CreateLabel(Binding binding, bool isSub)
        {
            var label = new TextBlock();
            label.Classes.Add("kv-label");
            if (isSub)
            {
                label.Classes.Add("kv-label-sub");
            }
            // The binding has no explicit source, so it resolves against the row's DataContext,
            // the item being templated.
            label.Bind(TextBlock.TextProperty, binding);
            return label;
        }

        private static TextBlock CreateValue(Binding binding)
        {
            var value = new TextBlock();
            value.Classes.Add("kv-value");
            // Unlike labels, every value gets the sub class regardless of row type.
            value.Classes.Add("kv-value-sub");
            value.Bind(TextBlock.TextProperty, binding);
            return value;
        }
    }
}
