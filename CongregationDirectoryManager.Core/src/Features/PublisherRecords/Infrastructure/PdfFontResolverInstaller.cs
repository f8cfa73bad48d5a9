namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

using JwPdfManagement.Pdf;

/// <summary>Ensures the shared JW PDF font resolver is installed before generating a PDF.</summary>
internal static class PdfFontResolverInstaller
{
    /// <summary>
    /// Delegates to the shared font setup, so every PDF path in this feature installs the same
    /// resolver before rendering.
    /// </summary>
    public static void EnsureInstalled() => FontSetup.EnsureInstalled();
}
