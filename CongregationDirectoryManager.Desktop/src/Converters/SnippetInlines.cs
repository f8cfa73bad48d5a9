using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>
/// Attached to a TextBlock, shows search-snippet segments as runs: hit segments bold and marked
/// (class "doc-hit"), context segments plain.
/// </summary>
public static class SnippetInlines
{
    public static readonly AttachedProperty<IReadOnlyList<SnippetSegment>?> SegmentsProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, IReadOnlyList<SnippetSegment>?>("Segments", typeof(SnippetInlines));

    static SnippetInlines()
    {
        SegmentsProperty.Changed.AddClassHandler<TextBlock>((block, e) =>
        {
            var inlines = new InlineCollection();
            foreach (var segment in e.NewValue as IReadOnlyList<SnippetSegment> ?? [])
            {
                var run = new Run(segment.Text);
                if (segment.IsHit)
                {
                    run.FontWeight = FontWeight.Bold;
                    run.Background = Brushes.Khaki;
                    run.Classes.Add("doc-hit");
                }
                inlines.Add(run);
            }
            block.Inlines = inlines;
        });
    }

    public static IReadOnlyList<SnippetSegment>? GetSegments(TextBlock block) => block.GetValue(SegmentsProperty);

    public static void SetSegments(TextBlock block, IReadOnlyList<SnippetSegment>? value) => block.SetValue(SegmentsProperty, value);
}
