/*
 * Decodes a PNG byte array or an image file with SkiaSharp, then passes both through one path that
 * shrinks it to a maximum width only when it is wider and encodes the result as PNG.
 */
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using SkiaSharp;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Imaging;

/// <summary>
/// <see cref="IThumbnailer"/> using SkiaSharp: decode → scale only when wider than <c>maxWidth</c>
/// (linear resample, aspect preserved; never upscales) → encode PNG.
/// </summary>
public sealed class SkiaThumbnailer : IThumbnailer
{
    public byte[] CreatePng(byte[] sourcePng, int maxWidth)
    {
        ArgumentNullException.ThrowIfNull(sourcePng);

        using var source = SKBitmap.Decode(sourcePng)
            ?? throw new InvalidOperationException("Could not decode the source image.");

        return Encode(source, maxWidth);
    }

    public byte[] CreatePngFromImageFile(string path, int maxWidth)
    {
        using var source = SKBitmap.Decode(path)
            ?? throw new InvalidOperationException($"Could not decode the image file: {path}");

        return Encode(source, maxWidth);
    }

    private static byte[] Encode(SKBitmap source, int maxWidth)
    {
        // A zero or negative maxWidth means no limit, so the image is re-encoded at full size.
        if (maxWidth <= 0 || source.Width <= maxWidth)
        {
            return EncodePng(source);
        }

        // The height keeps the aspect ratio: 1000×600 at maxWidth 240 gives round(600·240/1000) =
        // 144. Math.Max keeps very wide images at least 1px tall; 5000×10 would otherwise round to
        // 0.
        var scaledHeight = (int)Math.Round(source.Height * (double)maxWidth / source.Width);
        using var resized = source.Resize(
            new SKImageInfo(maxWidth, Math.Max(1, scaledHeight)),
            SKFilterQuality.Medium);
        // If Resize returns null, the unscaled source is encoded instead of failing.
        return EncodePng(resized ?? source);
    }

    private static byte[] EncodePng(SKBitmap bitmap)
    {
        using var image = SKImage.FromBitmap(bitmap);
        using var data = image.Encode(SKEncodedImageFormat.Png, quality: 90);
        return data.ToArray();
    }
}
