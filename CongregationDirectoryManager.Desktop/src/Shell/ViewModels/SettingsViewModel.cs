/*
 * Backs the settings page. It exposes injected sub-view-models for each settings card and owns the
 * theme choice. A theme change is saved to the settings store and applied to the running
 * application. Two commands reset the backup or restore wizard and show it over the main window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
using CongregationDirectoryManager.Core.Features.Settings.Application;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Desktop.Dialogs;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// The settings page: the congregation's profile, the circuit overseer, pioneer thresholds, the meeting
/// schedule, documents, the theme, and backup (made and restored here, automatic by its card).
/// </summary>
public sealed partial class SettingsViewModel : ObservableObject
{
    private readonly ISettingsStore _settings;

    public SettingsViewModel(
        ISettingsStore settings,
        CongregationSettingsViewModel congregation,
        CircuitOverseerSettingsViewModel circuitOverseer,
        PioneerThresholdSettingsViewModel pioneerThresholds,
        MeetingScheduleSettingsViewModel meetingSchedule,
        DocumentsSettingsViewModel documents,
        PrisonMinistrySettingsViewModel prisonMinistry,
        AutoBackupSettingsViewModel autoBackup,
        BackupWizardViewModel backupWizard,
        RestoreWizardViewModel restoreWizard)
    {
        _settings = settings;
        Congregation = congregation;
        CircuitOverseer = circuitOverseer;
        PioneerThresholds = pioneerThresholds;
        MeetingSchedule = meetingSchedule;
        Documents = documents;
        PrisonMinistry = prisonMinistry;
        AutoBackup = autoBackup;
        BackupWizard = backupWizard;
        RestoreWizard = restoreWizard;
        // When the stored theme differs from the property's initial value, this assignment runs
        // the change hook. That saves the theme back to the store and applies it at startup.
        ThemeVariant = settings.Get(AppSettingKeys.ThemeVariant);
        // The documents card reads its data once, when the page is built.
        documents.Refresh();
    }

    public CongregationSettingsViewModel Congregation { get; }

    public CircuitOverseerSettingsViewModel CircuitOverseer { get; }

    public PioneerThresholdSettingsViewModel PioneerThresholds { get; }

    public MeetingScheduleSettingsViewModel MeetingSchedule { get; }

    public DocumentsSettingsViewModel Documents { get; }

    public PrisonMinistrySettingsViewModel PrisonMinistry { get; }

    public AutoBackupSettingsViewModel AutoBackup { get; }

    public BackupWizardViewModel BackupWizard { get; }

    public RestoreWizardViewModel RestoreWizard { get; }

    /// <summary>The theme; saved and applied the moment it changes.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsThemeDefault), nameof(IsThemeLight), nameof(IsThemeDark))]
    public partial AppThemeVariant ThemeVariant { get; set; }

    /// <summary>
    /// These three flags act as radio buttons. Only a true value changes the theme, so a button
    /// turning itself off does nothing.
    /// </summary>
    public bool IsThemeDefault
    {
        get => ThemeVariant == AppThemeVariant.Default;
        set
        {
            if (value)
                ThemeVariant = AppThemeVariant.Default;
        }
    }

    public bool IsThemeLight
    {
        get => ThemeVariant == AppThemeVariant.Light;
        set
        {
            if (value)
                ThemeVariant = AppThemeVariant.Light;
        }
    }

    public bool IsThemeDark
    {
        get => ThemeVariant == AppThemeVariant.Dark;
        set
        {
            if (value)
                ThemeVariant = AppThemeVariant.Dark;
        }
    }

    /// <summary>
    /// The theme is saved before it is applied. Applying is skipped when no application instance
    /// exists. Any value other than Light or Dark maps to the default theme.
    /// </summary>
    partial void OnThemeVariantChanged(AppThemeVariant value)
    {
        _settings.Set(AppSettingKeys.ThemeVariant, value);
        if (Application.Current is { } application)
        {
            application.RequestedThemeVariant = value switch
            {
                AppThemeVariant.Light => Avalonia.Styling.ThemeVariant.Light,
                AppThemeVariant.Dark => Avalonia.Styling.ThemeVariant.Dark,
                _ => Avalonia.Styling.ThemeVariant.Default,
            };
        }
    }

    [RelayCommand]
    private async Task BackupAsync()
    {
        // The wizard is reset before it is shown, so each opening starts from step one. The reset
        // still happens when there is no main window, but nothing is shown then.
        BackupWizard.Reset();
        if (Window is { } window)
            await BackupWizardOverlayHelper.ShowAsync(window, BackupWizard);
    }

    [RelayCommand]
    private async Task RestoreAsync()
    {
        RestoreWizard.Reset();
        // The restore wizard is shown with external storage access already granted.
        if (Window is { } window)
            await RestoreWizardOverlayHelper.ShowAsync(window, RestoreWizard, ExternalStorageAccess.Granted);
    }

    /// <summary>
    /// Finds the main window of the classic desktop lifetime. It is null under any other lifetime
    /// or before a main window exists.
    /// </summary>
    private static Window? Window =>
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
}
