namespace CongregationDirectoryManager.Core.Features.Settings.Domain;

/// <summary>The user interface language; the app is Polish only.</summary>
public enum AppCulture
{
    Polish,
}
