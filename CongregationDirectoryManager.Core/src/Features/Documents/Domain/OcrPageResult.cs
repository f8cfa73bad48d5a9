/*
 * Pairs the text recognized on one page with its mean OCR confidence.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public sealed record OcrPageResult(string Text, int MeanConfidence);
