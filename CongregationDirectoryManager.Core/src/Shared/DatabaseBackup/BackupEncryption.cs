using System.Buffers.Binary;
using System.Security.Cryptography;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Password protection for a backup bundle: wraps the whole bundle — inner database, file manifest and
/// every stored document — in one authenticated container, seals it with AES-256-GCM under a key derived
/// from the password with PBKDF2-SHA256, and writes the result back over the plain bundle.
/// </summary>
/// <remarks>
/// <para>
/// One container over the whole bundle, deliberately. Encrypting only <c>congregation.db</c> would leave
/// the document payloads readable, and "password-protected" in the UI would quietly mean something shallower
/// than the user believes. A backup copied to a thumb drive is a backup lost.
/// </para>
/// <para>
/// One container is also why this lives *outside* <see cref="ZipAppPackage"/>: the package builds zips, and
/// a seal that has to be applied last can't be one of an archive's own entries. Keeping the scheme in its own
/// class means ZipAppPackage stays schema-agnostic.
/// </para>
/// <para>
/// The inner bundle is already complete and verified before anything is sealed, so a failure here leaves no
/// trace — the plain bundle is still what the directory holds. That matters on overwrite: re-backing-up over
/// an existing file must not leave it half-replaced.
/// </para>
/// </remarks>
internal static class BackupEncryption
{
    // "CDMK" — the first four bytes every encrypted backup begins with, so a reader (this one, or a person
    // staring at a hex dump of one) can tell a protected bundle from a plain one without trying to open it.
    private static readonly byte[] Magic = "CDMK"u8.ToArray();

    /// <summary>The container format this build writes. Its only reader is this class, in this build.</summary>
    private const byte ContainerVersion = 1;

    // The work factor recorded in the container. 210 000 iterations cost a fraction of a second on modern
    // hardware — the one operation here where time is meant to be spent. The count is *stored*, not assumed,
    // so raising it later can't strand an old backup.
    private const int Pbkdf2Iterations = 210_000;
    private const int SaltSize = 16;
    private const int NonceSize = 12;   // the AES-GCM standard nonce
    private const int TagSize = 16;
    private const int KeySize = 32;     // AES-256

    /// <summary>
    /// Magic + version + iterations + salt + nonce. The ciphertext follows the header and the tag sits at
    /// the *end*.
    /// </summary>
    private const int HeaderSize = 4 + 1 + 4 + SaltSize + NonceSize;

    /// <summary>True when <paramref name="head"/> starts with the encrypted-container signature.</summary>
    public static bool IsEncrypted(ReadOnlySpan<byte> head)
        => head.Length >= 4 && head[..4].SequenceEqual(Magic);

    /// <summary>True when the file at <paramref name="path"/> starts with the encrypted-container signature.</summary>
    public static async Task<bool> IsEncryptedAsync(string path, CancellationToken cancellationToken)
    {
        await using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        var head = new byte[4];
        var read = await stream.ReadAtLeastAsync(head, head.Length, throwOnEndOfStream: false, cancellationToken).ConfigureAwait(false);
        return IsEncrypted(head.AsSpan(0, read));
    }

    /// <summary>
    /// Seals a plaintext bundle into an encrypted container.
    /// </summary>
    /// <exception cref="ArgumentException"><paramref name="password"/> is null or empty — "encrypted with an empty password" is never what a caller means.</exception>
    public static byte[] Encrypt(byte[] plaintext, string password)
    {
        ArgumentNullException.ThrowIfNull(plaintext);
        ArgumentException.ThrowIfNullOrEmpty(password);

        // A fresh random salt and nonce per backup means the same password never reuses a key and
        // nonce pair across files.
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var nonce = RandomNumberGenerator.GetBytes(NonceSize);
        // The derived key is 32 bytes, giving AES-256.
        var key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Pbkdf2Iterations, HashAlgorithmName.SHA256, KeySize);

        var ciphertext = new byte[plaintext.Length];
        var tag = new byte[TagSize];

        using (var aes = new AesGcm(key, TagSize))
            aes.Encrypt(nonce, plaintext, ciphertext, tag);

        // Layout: 37-byte header (4 magic, 1 version, 4 iterations, 16 salt, 12 nonce), then
        // ciphertext of the plaintext's length, then the 16-byte tag, e.g. 1000 bytes in gives
        // 1053 out.
        var container = new byte[HeaderSize + ciphertext.Length + TagSize];
        var span = container.AsSpan();

        Magic.CopyTo(span);
        span[4] = ContainerVersion;
        // Offsets 5, 9 and 25 follow from the header layout and must match the reads in Decrypt.
        BinaryPrimitives.WriteInt32LittleEndian(span.Slice(5, 4), Pbkdf2Iterations);
        salt.CopyTo(span.Slice(9, SaltSize));
        nonce.CopyTo(span.Slice(25, NonceSize));
        ciphertext.CopyTo(span.Slice(HeaderSize, ciphertext.Length));
        tag.CopyTo(span.Slice(HeaderSize + ciphertext.Length, TagSize));

        return container;
    }

    /// <summary>
    /// Opens an encrypted container back into the plaintext bundle it was made from.
    /// </summary>
    /// <exception cref="InvalidBackupException">
    /// <paramref name="container"/> isn't an encrypted container, or its version isn't one this build reads.
    /// </exception>
    /// <exception cref="InvalidBackupException">The password is wrong, or the container has been corrupted or tampered with — AES-GCM can't tell those apart, which is the point: neither ever yields altered data.</exception>
    public static byte[] Decrypt(byte[] container, string password)
    {
        ArgumentNullException.ThrowIfNull(container);
        ArgumentException.ThrowIfNullOrEmpty(password);

        // The minimum length is header plus tag, 53 bytes; a shorter file can't hold even an empty
        // payload.
        if (container.Length < HeaderSize + TagSize || !IsEncrypted(container))
            throw new InvalidBackupException("Backup is not a recognized encrypted bundle.");
        if (container[4] != ContainerVersion)
            throw new InvalidBackupException($"Unsupported encrypted-backup container version {container[4]}.");

        // The iteration count is read from the container, not the constant, so older backups
        // written with a different count still open.
        var iterations = BinaryPrimitives.ReadInt32LittleEndian(container.AsSpan(5, 4));
        var salt = container.AsSpan(9, SaltSize);
        var nonce = container.AsSpan(25, NonceSize);

        var payloadLength = container.Length - HeaderSize - TagSize;
        var ciphertext = container.AsSpan(HeaderSize, payloadLength);
        var tag = container.AsSpan(HeaderSize + payloadLength, TagSize);

        // The same password, stored salt and stored count reproduce the key used to seal the file.
        var key = Rfc2898DeriveBytes.Pbkdf2(password.AsSpan(), salt, iterations, HashAlgorithmName.SHA256, KeySize);
        var plaintext = new byte[payloadLength];

        try
        {
            using var aes = new AesGcm(key, TagSize);
            // Decrypt verifies the tag before the plaintext is handed back, so a mismatch never
            // yields partial data to the caller.
            aes.Decrypt(nonce, ciphertext, tag, plaintext);
        }
        catch (AuthenticationTagMismatchException)
        {
            throw new InvalidBackupException("Wrong password, or the backup is corrupted.");
        }

        return plaintext;
    }
}
