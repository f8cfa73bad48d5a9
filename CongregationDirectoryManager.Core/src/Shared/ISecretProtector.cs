namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// Protects a secret (the auto-backup password) for storage in the settings and recovers it.
/// </summary>
public interface ISecretProtector
{
    /// <summary>Returns the protected form of <paramref name="secret"/>, safe to persist.</summary>
    string Protect(string secret);

    /// <summary>Recovers the secret, or null when it cannot be recovered.</summary>
    string? Unprotect(string? protectedSecret);
}
