/*
 * Builds the document unit card entirely in code, with no XAML, as a Border that wraps a vertical
 * StackPanel. Every binding names only a path and no source, so it resolves against whatever
 * DataContext the returned control inherits where it is placed. Each call creates a fresh tree,
 * and the method keeps no state of its own. A header row holds the labels, the hit badge and an
 * edit link. Below it sit two sibling views, read-only text and an editor, whose visibility is
 * driven by the single IsEditingText flag.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

/// <summary>
/// Centered card pane for the selected document's detail.
/// </summary>
public partial class DocumentDetailPane : UserControl
{
    /// <summary>
    /// Builds the card for one document unit: heading, source and confidence labels,
    /// hit count, highlighted snippet text and the inline text editor.
    /// </summary>
    /// <returns>The root control of the unit card.</returns>
    internal static Control BuildDocumentUnit()
    {
        var unit = new Border();
        unit.Classes.Add("doc-unit");
        // BindClass adds the "is-active-hit" style class while IsActiveHit is true and removes it
        // when it is false, so styles can highlight the active hit.
        unit.BindClass("is-active-hit", new Binding("IsActiveHit"), null);

        var body = new StackPanel();
        unit.Child = body;

        var head = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        head.Classes.Add("doc-unit-head");
        body.Children.Add(head);

        var heading = new TextBlock();
        heading.Bind(TextBlock.TextProperty, new Binding("Heading"));
        head.Children.Add(heading);

        var source = new TextBlock();
        source.Classes.Add("doc-conf");
        // StringFormat puts a "· " separator before the source label, so the label reads after the
        // heading without a separator stored in the data.
        source.Bind(TextBlock.TextProperty, new Binding("SourceLabel") { StringFormat = "· {0}" });
        head.Children.Add(source);

        var confidence = new TextBlock();
        confidence.Classes.Add("doc-conf");
        // The "is-low" class follows IsLowConfidence, so the same label can be styled differently
        // for low-confidence values.
        confidence.BindClass("is-low", new Binding("IsLowConfidence"), null);
        confidence.Bind(TextBlock.TextProperty, new Binding("ConfidenceLabel") { StringFormat = "· {0}" });
        // HasConfidence hides the whole label, separator included, instead of leaving a lone "·"
        // when there is no value.
        confidence.Bind(Visual.IsVisibleProperty, new Binding("HasConfidence"));
        head.Children.Add(confidence);

        var hitCount = new Border();
        hitCount.Classes.Add("doc-hit-count");
        hitCount.Bind(Visual.IsVisibleProperty, new Binding("HasHits"));
        var hitCountText = new TextBlock();
        hitCountText.Bind(TextBlock.TextProperty, new Binding("HitCountLabel"));
        hitCount.Child = hitCountText;
        head.Children.Add(hitCount);

        var editButton = new Button { Content = Strings.DocumentEditText };
        editButton.Classes.Add("link");
        editButton.Classes.Add("doc-edit-text");
        editButton.Bind(Button.CommandProperty, new Binding("BeginEditTextCommand"));
        editButton.Bind(Visual.IsVisibleProperty, new Binding("CanEditText"));
        head.Children.Add(editButton);

        var text = new TextBlock { TextWrapping = TextWrapping.Wrap };
        text.Classes.Add("doc-unit-text");
        // The text is not bound to TextProperty; it receives Segments through the attached
        // SnippetInlines.SegmentsProperty.
        text.Bind(SnippetInlines.SegmentsProperty, new Binding("Segments"));
        text.Bind(Visual.IsVisibleProperty, new Binding("!IsEditingText"));
        body.Children.Add(text);

        var editor = new StackPanel { Spacing = 8 };
        editor.Classes.Add("doc-unit-editor");
        editor.Bind(Visual.IsVisibleProperty, new Binding("IsEditingText"));
        body.Children.Add(editor);

        var input = new TextBox
        {
            AcceptsReturn = true,
            TextWrapping = TextWrapping.Wrap,
            MinHeight = 140,
        };
        input.Classes.Add("cd-input");
        // TwoWay makes typed text write back to EditText, where the save and cancel commands can
        // read it.
        input.Bind(TextBox.TextProperty, new Binding("EditText") { Mode = BindingMode.TwoWay });
        editor.Children.Add(input);

        var hint = new TextBlock
        {
            Text = Strings.DocumentEditTextHint,
            TextWrapping = TextWrapping.Wrap,
        };
        hint.Classes.Add("cd-field-hint");
        editor.Children.Add(hint);

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            HorizontalAlignment = HorizontalAlignment.Right,
        };
        editor.Children.Add(actions);

        var cancel = new Button { Content = Strings.Cancel };
        cancel.Classes.Add("sm");
        cancel.Bind(Button.CommandProperty, new Binding("CancelEditTextCommand"));
        actions.Children.Add(cancel);

        var save = new Button { Content = Strings.Save };
        save.Classes.Add("accent");
        save.Classes.Add("sm");
        // Save and Cancel only invoke the bound commands; this view does not clear IsEditingText
        // itself.
        save.Bind(Button.CommandProperty, new Binding("SaveEditTextCommand"));
        actions.Children.Add(save);

        return unit;
    }
}
