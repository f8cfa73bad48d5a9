/*
 * Builds, in code, the visual trees for two list items in the document detail pane: a removable
 * tag chip and a matched text unit. Each builder wraps a StackPanel in a styled Border, binds its
 * children to properties of the item's data context, and returns the Border as object. Styles
 * attach through class names, so their selectors must match these names.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

public partial class DocumentDetailPane : UserControl
{
    private partial class DetailItemBuilders
    {
        /// <summary>
        /// The chip is one horizontal row, spaced 4 apart, holding a colored dot, the tag name and
        /// a delete button that runs the item's RemoveCommand.
        /// </summary>
        public static object BuildTagChip(IServiceProvider serviceProvider)
        {
            var tag = new Border();
            tag.Classes.Add("doc-tag");

            var content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4.0
            };
            tag.Child = content;

            var dot = new Ellipse();
            content.Children.Add(dot);
            dot.Classes.Add("doc-tag-dot");
            // Fill needs a brush, so the converter turns the item's Color value into one.
            dot.Bind(Shape.FillProperty, new Binding("Color")
            {
                Converter = TagColorToBrushConverter.Instance
            });

            var name = new TextBlock();
            content.Children.Add(name);
            name.Bind(TextBlock.TextProperty, new Binding("Name"));

            var removeButton = new Button();
            content.Children.Add(removeButton);
            removeButton.Classes.Add("doc-tag-x");
            removeButton.Bind(Button.CommandProperty, new Binding("RemoveCommand"));

            var removeIcon = new FluentIcon();
            removeButton.Content = removeIcon;
            removeIcon.Classes.Add("icon-12");
            removeIcon.Icon = AppIcon.Delete;

            return tag;
        }

        /// <summary>
        /// A matched unit stacks a header row (label, confidence, hit count) above the snippet
        /// text.
        /// </summary>
        public static object BuildMatchedUnit(IServiceProvider serviceProvider)
        {
            var unit = new Border();
            unit.Classes.Add("doc-unit");
            // The is-active-hit class follows IsActiveHit, so styles can highlight the current
            // hit.
            unit.BindClass("is-active-hit", new Binding("IsActiveHit"), null);

            var content = new StackPanel();
            unit.Child = content;

            var head = new StackPanel();
            content.Children.Add(head);
            head.Orientation = Orientation.Horizontal;
            head.Classes.Add("doc-unit-head");
            head.Spacing = 8.0;

            var label = new TextBlock();
            head.Children.Add(label);
            label.Bind(TextBlock.TextProperty, new Binding("Label"));

            var confidence = new TextBlock();
            head.Children.Add(confidence);
            confidence.Classes.Add("doc-conf");
            // StringFormat puts a middle dot before the value, so a Confidence of 0.9 shows as "·
            // 0.9".
            confidence.Bind(TextBlock.TextProperty, new Binding("Confidence")
            {
                StringFormat = "· {0}"
            });

            var hitCount = new Border();
            head.Children.Add(hitCount);
            hitCount.Classes.Add("doc-hit-count");
            // The hit-count badge is hidden while HasHits is false.
            hitCount.Bind(Visual.IsVisibleProperty, new Binding("HasHits"));

            var hitCountText = new TextBlock();
            hitCount.Child = hitCountText;
            hitCountText.Bind(TextBlock.TextProperty, new Binding("HitCount"));

            var text = new TextBlock();
            content.Children.Add(text);
            text.Classes.Add("doc-unit-text");
            // The snippet comes from Segments through a property owned by SnippetInlines rather
            // than through Text.
            text.Bind(SnippetInlines.SegmentsProperty, new Binding("Segments"));
            text.TextWrapping = TextWrapping.Wrap;

            return unit;
        }
    }
}
