/*
 * Checks whether OCR can run and reports the result.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IOcrAvailability
{
    OcrAvailability Check();
}
