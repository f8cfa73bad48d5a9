namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Raised when a backup isn't a recognized encrypted bundle, was encrypted with a different password — or
/// the container's been damaged, and the last two are deliberately indistinguishable, so neither ever yields
/// partially decrypted data.
/// </summary>
/// <remarks>
/// Carries no position fields because the *inner* bundle is never read until the container authenticates.
/// A wrong password and a damaged file therefore fail at the same place.
/// </remarks>
public sealed class InvalidBackupException : Exception
{
    /// <summary>
    /// Thrown for unrecognised containers, unsupported versions, and failed authentication alike.
    /// </summary>
    public InvalidBackupException(string message) : base(message) { }
    public InvalidBackupException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// Raised when a backup turns out to be password-protected and no password was supplied.
/// </summary>
/// <remarks>
/// Distinct from <see cref="InvalidBackupException"/> on purpose: this is expected, not a fault, and the
/// restore dialog reacts to it by asking for the password rather than by reporting an error.
/// </remarks>
public sealed class BackupPasswordRequiredException : Exception
{
    /// <summary>
    /// Thrown before the file body is read or decrypted, only when an encrypted file arrives with a
    /// null or empty password.
    /// </summary>
    public BackupPasswordRequiredException() : base("This backup is password-protected.") { }
}
