/*
 * Exception for a failed pioneer comparison analysis; it carries only its message.
 */
namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;

/// <summary>
/// Wyjątek analizy porównania.
/// </summary>
public sealed class PioneerAnalysisException : Exception
{
    public PioneerAnalysisException(string message) : base(message)
    {
    }
}
