// Stand-in for the Windows Data Protection API (DPAPI, DataProtectionScope.CurrentUser) that
// DpapiSecretProtector uses and that only Windows has. It protects a secret for the current user with
// AES-256-GCM under a random key of its own, kept in the user's config folder in a file only that user
// may read (0600). Registered in place of DpapiSecretProtector where DPAPI isn't there.
using System.Security.Cryptography;
using System.Text;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Core.Shared;

public sealed class UserKeySecretProtector : ISecretProtector
{
    private const int NonceSize = 12;
    private const int TagSize = 16;

    // Bound into every value as associated data, as DPAPI's entropy is in DpapiSecretProtector.
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("CongregationDirectoryManager.AutoBackupPassword");

    private readonly string _keyPath;

    public UserKeySecretProtector(string? keyPath = null)
    {
        _keyPath = keyPath ?? Path.Combine(ConfigPaths.ConfigDirectory, "secret.key");
    }

    public string Protect(string secret)
    {
        ArgumentException.ThrowIfNullOrEmpty(secret);
        var plain = Encoding.UTF8.GetBytes(secret);
        var output = new byte[NonceSize + plain.Length + TagSize];
        RandomNumberGenerator.Fill(output.AsSpan(0, NonceSize));
        using var aes = new AesGcm(Key(create: true)!, TagSize);
        aes.Encrypt(output.AsSpan(0, NonceSize), plain, output.AsSpan(NonceSize, plain.Length), output.AsSpan(NonceSize + plain.Length), Entropy);
        return Convert.ToBase64String(output);
    }

    public string? Unprotect(string? protectedSecret)
    {
        // Like DPAPI's: null for anything that can't be recovered (another user's key, damage), never a throw.
        if (string.IsNullOrEmpty(protectedSecret) || Key(create: false) is not { } key)
            return null;

        try
        {
            var data = Convert.FromBase64String(protectedSecret);
            if (data.Length < NonceSize + TagSize)
                return null;

            var plain = new byte[data.Length - NonceSize - TagSize];
            using var aes = new AesGcm(key, TagSize);
            aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize, plain.Length), data.AsSpan(data.Length - TagSize), plain, Entropy);
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception exception) when (exception is CryptographicException or FormatException)
        {
            return null;
        }
    }

    private byte[]? Key(bool create)
    {
        if (File.Exists(_keyPath))
            return File.ReadAllBytes(_keyPath);
        if (!create)
            return null;

        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_keyPath))!);
        var key = RandomNumberGenerator.GetBytes(32);
        var options = new FileStreamOptions { Mode = FileMode.CreateNew, Access = FileAccess.Write };
        if (!OperatingSystem.IsWindows())
            options.UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite;
        using (var stream = new FileStream(_keyPath, options))
            stream.Write(key);
        return key;
    }
}
