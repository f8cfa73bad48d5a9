namespace CongregationDirectoryManager.Core.Features.Settings.Domain;

/// <summary>The theme the user chose; Default follows the system.</summary>
public enum AppThemeVariant
{
    Default,
    Light,
    Dark,
}
