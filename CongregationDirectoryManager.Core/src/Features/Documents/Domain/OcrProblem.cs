/*
 * Reason OCR is unavailable: none, missing tessdata or missing native library.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public enum OcrProblem
{
    None,
    MissingTessdata,
    MissingNativeLibrary,
}
