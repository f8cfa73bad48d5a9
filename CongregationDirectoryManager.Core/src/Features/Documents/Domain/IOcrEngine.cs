/*
 * Recognizes text on one page image given as PNG bytes.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IOcrEngine
{
    OcrPageResult Recognize(byte[] png, CancellationToken ct);
}
