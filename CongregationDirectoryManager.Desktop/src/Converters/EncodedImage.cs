using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;

namespace CongregationDirectoryManager.Desktop.Converters;

/// <summary>
/// Attached property that shows encoded image bytes (PNG, JPEG …) in an <see cref="Image"/>;
/// null or unreadable bytes leave it empty.
/// </summary>
public static class EncodedImage
{
    public static readonly AttachedProperty<byte[]?> BytesProperty =
        AvaloniaProperty.RegisterAttached<Image, byte[]?>("Bytes", typeof(EncodedImage));

    static EncodedImage()
    {
        BytesProperty.Changed.AddClassHandler<Image>((image, e) => image.Source = Decode(e.NewValue as byte[]));
    }

    public static byte[]? GetBytes(Image image) => image.GetValue(BytesProperty);

    public static void SetBytes(Image image, byte[]? value) => image.SetValue(BytesProperty, value);

    private static Bitmap? Decode(byte[]? bytes)
    {
        if (bytes is not { Length: > 0 })
        {
            return null;
        }

        try
        {
            using var stream = new MemoryStream(bytes);
            return new Bitmap(stream);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
