namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// How <see cref="AutomaticBackupService"/> decides when to act and how many backups to keep.
/// </summary>
/// <remarks>
/// HOST-LOCAL — the values here come from <c>AppSettingKeys.AutoBackupFolder</c>,
/// <c>AutoBackupFrequency</c> and <c>AutoBackupMaxCount</c>, each of which is deliberately *not*
/// synced: a per-computer answer must not travel.
/// </remarks>
/// <param name="Directory">The primary folder automatic backups are written to.</param>
/// <param name="FallbackDirectory">
/// Where they go when <paramref name="Directory"/> can't be used — a synced folder that's been deleted or
/// can't be reached. Under the default configuration this is the same folder as
/// <paramref name="Directory"/>; the distinct case is a user who picked their own synced folder.
/// </param>
/// <param name="MinInterval">
/// The least amount of time allowed between two automatic backups. Zero means every pass produces one.
/// </param>
/// <param name="MaxToKeep">How many automatic backups to keep in <paramref name="Directory"/>; older ones are deleted.</param>
/// <param name="Password">
/// The password to create backups with; <see langword="null"/> (or empty) means they're plain. Held as an
/// in-flight value only — when it comes from a running app, it was decrypted from
/// <c>AutoBackupProtectedPassword</c> just for this pass, and never stored or logged in the clear.
/// </param>
public sealed record AutomaticBackupOptions(
    string Directory,
    string FallbackDirectory,
    TimeSpan MinInterval,
    int MaxToKeep,
    bool IncludeDocumentFiles = false,
    string? Password = null);
