namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>Thrown when no WIA scanner is available or a scan cannot be started.</summary>
public sealed class ScannerUnavailableException : InvalidOperationException
{
    public ScannerUnavailableException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Use this overload to keep the underlying scan failure as InnerException.
    /// </summary>
    public ScannerUnavailableException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
