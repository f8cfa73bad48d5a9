namespace CongregationDirectoryManager.Core.Features.Settings.Application;

/// <summary>
/// Whether a wizard opened from the settings may read and write files outside the program's own folder,
/// such as a backup the user picks on another drive.
/// </summary>
public enum ExternalStorageAccess
{
    Denied,
    Granted,
}
