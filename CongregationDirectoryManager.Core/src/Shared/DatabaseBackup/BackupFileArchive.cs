using System.IO.Compression;
using static CongregationDirectoryManager.Core.Shared.DatabaseBackup.BackupEncryption;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Opens a backup bundle for reading — plain file or whatever wraps it. Owns the stream underneath a
/// (possibly decrypted) archive, so disposing this disposes everything it opened.
/// </summary>
internal sealed partial class BackupFileArchive : IAsyncDisposable
{
    private readonly ZipArchive _archive;
    private readonly Stream _backing;

    private BackupFileArchive(ZipArchive archive, Stream backing)
    {
        _archive = archive;
        _backing = backing;
    }

    public static async Task<BackupFileArchive> OpenAsync(string path, string? password, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);

        // Encryption is detected from the file's leading bytes rather than the password, so a
        // plain bundle opens even when a password is supplied.
        if (await IsEncryptedAsync(path, cancellationToken).ConfigureAwait(false))
        {
            // A protected file opened without a password raises the dedicated exception so the
            // dialog can prompt instead of reporting a fault.
            if (string.IsNullOrEmpty(password))
                throw new BackupPasswordRequiredException();

            var container = await File.ReadAllBytesAsync(path, cancellationToken).ConfigureAwait(false);
            // The whole container is decrypted into memory; the zip then reads from that read-only
            // buffer, never from disk.
            var plaintext = new MemoryStream(BackupEncryption.Decrypt(container, password!), writable: false);
            return new BackupFileArchive(
                new ZipArchive(plaintext, ZipArchiveMode.Read, leaveOpen: true),
                plaintext);
        }

        // FileShare.Read lets other readers open the same backup while this one holds it.
        var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        return new BackupFileArchive(new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true), stream);
    }

    public Stream? OpenEntry(string entryName) => _archive.GetEntry(entryName)?.Open();

    public async ValueTask DisposeAsync()
    {
        // The archive was opened with leaveOpen, so the stream underneath is disposed separately.
        _archive.Dispose();
        await _backing.DisposeAsync().ConfigureAwait(false);
    }
}
