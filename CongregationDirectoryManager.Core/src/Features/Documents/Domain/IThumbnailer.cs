/*
 * Makes PNG thumbnails of a maximum width from PNG bytes or an image file.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IThumbnailer
{
    byte[] CreatePng(byte[] sourcePng, int maxWidth);

    byte[] CreatePngFromImageFile(string path, int maxWidth);
}
