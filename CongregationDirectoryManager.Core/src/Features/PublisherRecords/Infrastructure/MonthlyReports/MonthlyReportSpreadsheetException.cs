/*
 * Exceptions for monthly-report files: one for unsupported or malformed content, and one for
 * password-protected files that carries the path and whether a supplied password was rejected.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

using System;

public sealed class MonthlyReportFormatException : Exception
{
    public MonthlyReportFormatException(string message) : base(message)
    {
    }
}

/// <summary>Raised when a report workbook/PDF is password-protected. <see cref="WrongPassword"/> distinguishes "encrypted" from "wrong password supplied".</summary>
public sealed class MonthlyReportPasswordRequiredException : Exception
{
    /// <summary>
    /// The message depends on wrongPassword and says either that the password was wrong or that the
    /// file is protected.
    /// </summary>
    public MonthlyReportPasswordRequiredException(string filePath, bool wrongPassword)
        : base(wrongPassword ? $"Nieprawidłowe hasło do pliku: {filePath}" : $"Plik jest chroniony hasłem: {filePath}")
    {
        FilePath = filePath;
        WrongPassword = wrongPassword;
    }

    public string FilePath { get; }

    public bool WrongPassword { get; }
}
