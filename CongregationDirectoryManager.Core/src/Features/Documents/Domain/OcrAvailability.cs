namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>
/// Ergebnis einer OCR-Verfügbarkeitsprüfung: ob OCR laufen kann, und falls nicht, welches Problem
/// vorliegt.
/// </summary>
public sealed record OcrAvailability(bool IsAvailable, OcrProblem Problem, string? Detail);
