/*
 * Exception for a password-protected outsider sheet PDF, carrying its path and a wrong-password
 * flag.
 */
namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;

/// <summary>
/// Thrown when an outsider sheet PDF is password-protected.
/// </summary>
public sealed class OutsiderPdfPasswordRequiredException : Exception
{
    /// <summary>
    /// The message shows only the file name, while FilePath keeps the full path as passed in.
    /// </summary>
    public OutsiderPdfPasswordRequiredException(string filePath, bool wrongPassword)
        : base($"The outsider PDF '{System.IO.Path.GetFileName(filePath)}' is password-protected.")
    {
        FilePath = filePath;
        WrongPassword = wrongPassword;
    }

    public string FilePath { get; }
    public bool WrongPassword { get; }
}
