/*
 * Encrypts a secret with Windows DPAPI for the current user and stores it as Base64 text;
 * decryption returns null rather than throwing for empty input, non-Windows platforms, or data
 * that cannot be decoded or decrypted.
 */
using System.Security.Cryptography;
using System.Text;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Composition;

using System;

internal sealed class DpapiSecretProtector : ISecretProtector
{
    /// <summary>
    /// The same bytes are passed to both Protect and Unprotect; without a match, decryption fails.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes(
        "CongregationDirectoryManager.AutoBackupPassword");

    public string Protect(string secret)
    {
        ArgumentException.ThrowIfNullOrEmpty(secret);
        // Protect throws here, unlike Unprotect, which returns null off Windows.
        if (!OperatingSystem.IsWindows())
        {
            throw new PlatformNotSupportedException();
        }

        byte[] protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(secret), Entropy, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(protectedBytes);
    }

    public string? Unprotect(string? protectedSecret)
    {
        if (string.IsNullOrEmpty(protectedSecret) || !OperatingSystem.IsWindows())
        {
            return null;
        }

        try
        {
            byte[] unprotectedBytes = ProtectedData.Unprotect(Convert.FromBase64String(protectedSecret), Entropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(unprotectedBytes);
        }
        catch (Exception exception) when (exception is CryptographicException or FormatException)
        {
            // Malformed Base64, data protected by another user or with different entropy all end
            // here as null.
            return null;
        }
    }
}
