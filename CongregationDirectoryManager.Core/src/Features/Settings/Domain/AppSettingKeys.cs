/*
 * Declares the application's typed settings in one static class. Each field pairs a key string
 * with a default value and a text conversion built by the Setting factory methods. Callers hand
 * these definitions to a settings store, as CongregationProfile does, so reads and writes go
 * through each definition's Serialize and Deserialize. Passing null or unparsable text to
 * Deserialize yields the default listed here, so callers get a value rather than an exception.
 */
namespace CongregationDirectoryManager.Core.Features.Settings.Domain;

/// <summary>
/// Every field is static readonly, so each definition is built once when the class is first used
/// and the same instance is shared by all callers.
/// </summary>
public static class AppSettingKeys
{
    /// <summary>
    /// No default is given, so the fallback is null. Deserialize returns stored text unchanged,
    /// with no trimming or validation.
    /// </summary>
    public static readonly SettingDefinition<string?> LastUsedDirectory = Setting.String(key: "last-used-directory");
    /// <summary>
    /// Enum settings are written as the member name and parsed ignoring case. A stored name that is
    /// no longer a member of the enum reads back as the default given here.
    /// </summary>
    public static readonly SettingDefinition<AppThemeVariant> ThemeVariant = Setting.Enum<AppThemeVariant>(key: "theme-variant", AppThemeVariant.Default);
    /// <summary>
    /// The default is fully qualified because, inside this class, the simple name AppCulture
    /// resolves to this field rather than to the enum type.
    /// </summary>
    public static readonly SettingDefinition<AppCulture> AppCulture = Setting.Enum<AppCulture>(key: "app-culture", Settings.Domain.AppCulture.Polish);

    /// <summary>
    /// Remembers the selected KartotekaTab and starts on PersonalData.
    /// </summary>
    public static readonly SettingDefinition<KartotekaTab> KartotekaActiveTab = Setting.Enum<KartotekaTab>(key: "kartoteka-active-tab", KartotekaTab.PersonalData);

    /// <summary>
    /// Publisher list defaults: grouped, with publishers and pioneers shown and inactive and
    /// deleted entries hidden.
    /// </summary>
    public static readonly SettingDefinition<bool> PublisherListGrouped = Setting.Bool(key: "publisher-list-grouped", defaultValue: true);
    public static readonly SettingDefinition<bool> PublisherListShowPublishers = Setting.Bool(key: "publisher-list-show-publishers", defaultValue: true);
    public static readonly SettingDefinition<bool> PublisherListShowPioneers = Setting.Bool(key: "publisher-list-show-pioneers", defaultValue: true);
    public static readonly SettingDefinition<bool> PublisherListShowInactive = Setting.Bool(key: "publisher-list-show-inactive", defaultValue: false);
    public static readonly SettingDefinition<bool> PublisherListShowDeleted = Setting.Bool(key: "publisher-list-show-deleted", defaultValue: false);
    /// <summary>
    /// Defaults to 0. Stored text that fails invariant-culture integer parsing also reads back as
    /// 0, so it cannot be told apart from the default.
    /// </summary>
    public static readonly SettingDefinition<int> ActiveServiceYear = Setting.Int(key: "active-service-year", defaultValue: 0);

    /// <summary>
    /// Each paged report has an enabled flag and a page size. Every such pair in this class
    /// defaults to paging on with a page size of 10.
    /// </summary>
    public static readonly SettingDefinition<bool> ServiceGroupsReportPagingEnabled = Setting.Bool(key: "service-groups-report-paging-enabled", defaultValue: true);
    /// <summary>
    /// Any integer parses and is returned as is, including zero or a negative number. Only
    /// non-integer text falls back to 10.
    /// </summary>
    public static readonly SettingDefinition<int> ServiceGroupsReportPageSize = Setting.Int(key: "service-groups-report-page-size", defaultValue: 10);

    /// <summary>
    /// The key text contains "members" while the field name does not. Code refers to the field, and
    /// the key text is what the definition exposes as Key.
    /// </summary>
    public static readonly SettingDefinition<bool> GroupManagementPagingEnabled = Setting.Bool(key: "group-management-members-paging-enabled", defaultValue: true);
    public static readonly SettingDefinition<int> GroupManagementPageSize = Setting.Int(key: "group-management-members-page-size", defaultValue: 10);

    /// <summary>
    /// The three congregation identity strings have no default and read back as null.
    /// CongregationProfile trims them and maps null to an empty string.
    /// </summary>
    public static readonly SettingDefinition<string?> CongregationName = Setting.String(key: "congregation-name");
    public static readonly SettingDefinition<string?> CongregationNumber = Setting.String(key: "congregation-number");
    public static readonly SettingDefinition<string?> KingdomHallAddress = Setting.String(key: "kingdom-hall-address");

    /// <summary>
    /// Defaults to false.
    /// </summary>
    public static readonly SettingDefinition<bool> GroupListIncludeCaredForInactive = Setting.Bool(key: "group-list-include-cared-for-inactive", defaultValue: false);

    public static readonly SettingDefinition<bool> PioneerAnalysisPagingEnabled = Setting.Bool(key: "pioneer-analysis-paging-enabled", defaultValue: true);
    public static readonly SettingDefinition<int> PioneerAnalysisPageSize = Setting.Int(key: "pioneer-analysis-page-size", defaultValue: 10);
    /// <summary>
    /// Ended entries are hidden by default.
    /// </summary>
    public static readonly SettingDefinition<bool> PioneerAnalysisShowEnded = Setting.Bool(key: "pioneer-analysis-show-ended", defaultValue: false);
    public static readonly SettingDefinition<bool> CongregationAnalysisIncludeOutOfRangePioneers = Setting.Bool(key: "congregation-analysis-include-out-of-range-pioneers", defaultValue: false);

    public static readonly SettingDefinition<bool> CongregationAnalysisPagingEnabled = Setting.Bool(key: "congregation-analysis-paging-enabled", defaultValue: true);
    public static readonly SettingDefinition<int> CongregationAnalysisPageSize = Setting.Int(key: "congregation-analysis-page-size", defaultValue: 10);

    public static readonly SettingDefinition<bool> MicaEnabled = Setting.Bool(key: "mica-enabled", defaultValue: true);
    /// <summary>
    /// A string with no default, so it reads back as null.
    /// </summary>
    public static readonly SettingDefinition<string?> SkippedUpdateVersion = Setting.String(key: "update-skipped-version");
    /// <summary>
    /// The three pioneer goal defaults are copied from PioneerGoalSettings.Default when this class
    /// initializes. Changing those defaults changes what an unparsable or null value reads as,
    /// while successfully parsed stored numbers stay as saved.
    /// </summary>
    public static readonly SettingDefinition<int> PioneerAnnualGoal = Setting.Int(key: "pioneer-annual-goal", defaultValue: Reports.PioneerAnalysis.Domain.PioneerGoalSettings.Default.AnnualGoal);
    public static readonly SettingDefinition<int> PioneerContinuationThreshold = Setting.Int(key: "pioneer-continuation-threshold", defaultValue: Reports.PioneerAnalysis.Domain.PioneerGoalSettings.Default.ContinuationThreshold);
    public static readonly SettingDefinition<int> PioneerMonthlyReference = Setting.Int(key: "pioneer-monthly-reference", defaultValue: Reports.PioneerAnalysis.Domain.PioneerGoalSettings.Default.MonthlyReference);

    /// <summary>
    /// Defaults to 6. The window setting on the next line also defaults to 6, in months by its
    /// name.
    /// </summary>
    public static readonly SettingDefinition<int> InactivePublisherThreshold = Setting.Int(key: "inactive-publisher-threshold", defaultValue: 6);
    public static readonly SettingDefinition<int> IrregularPublisherWindowMonths = Setting.Int(key: "irregular-publisher-window-months", defaultValue: 6);

    /// <summary>
    /// Defaults to false, so unparsable stored text also reads as false.
    /// </summary>
    public static readonly SettingDefinition<bool> SegmentedDisplayNamesRepaired = Setting.Bool(key: "segmented-display-names-repaired", defaultValue: false);

    /// <summary>
    /// Fully qualified for the same reason as AppCulture: the field has the same simple name as the
    /// enum.
    /// </summary>
    public static readonly SettingDefinition<Outsiders.Domain.OutsidersViewMode> OutsidersViewMode = Setting.Enum<Outsiders.Domain.OutsidersViewMode>(key: "outsiders-view-mode", Outsiders.Domain.OutsidersViewMode.Cards);

    /// <summary>
    /// The only string setting here with a non-null default, so null or absent text reads as "pol"
    /// rather than null.
    /// </summary>
    public static readonly SettingDefinition<string> DocumentsOcrLanguage = Setting.String(key: "documents-ocr-language", defaultValue: "pol");
    public static readonly SettingDefinition<bool> DocumentsKeepOriginalDefault = Setting.Bool(key: "documents-keep-original-default", defaultValue: true);

    /// <summary>
    /// Document preview defaults: continuous layout, fit-width zoom mode, a zoom percent of 100,
    /// and thumbnails shown.
    /// </summary>
    public static readonly SettingDefinition<Documents.Domain.DocumentPreviewLayout> DocumentsPreviewLayout = Setting.Enum<Documents.Domain.DocumentPreviewLayout>(key: "documents-preview-layout", Documents.Domain.DocumentPreviewLayout.Continuous);
    public static readonly SettingDefinition<Documents.Domain.DocumentPreviewZoomMode> DocumentsPreviewZoomMode = Setting.Enum<Documents.Domain.DocumentPreviewZoomMode>(key: "documents-preview-zoom-mode", Documents.Domain.DocumentPreviewZoomMode.FitWidth);
    /// <summary>
    /// Any integer is accepted when reading. No bounds are applied here.
    /// </summary>
    public static readonly SettingDefinition<int> DocumentsPreviewZoomPercent = Setting.Int(key: "documents-preview-zoom-percent", defaultValue: 100);
    public static readonly SettingDefinition<bool> DocumentsPreviewThumbnails = Setting.Bool(key: "documents-preview-thumbnails", defaultValue: true);
    public static readonly SettingDefinition<bool> DocumentsDetailsExpanded = Setting.Bool(key: "documents-details-expanded", defaultValue: true);
    public static readonly SettingDefinition<bool> DocumentsFiltersExpanded = Setting.Bool(key: "documents-filters-expanded", defaultValue: true);
    public static readonly SettingDefinition<bool> DocumentsListCompact = Setting.Bool(key: "documents-list-compact", defaultValue: false);

    /// <summary>
    /// The document list defaults to a flat layout sorted by date added, in descending order.
    /// </summary>
    public static readonly SettingDefinition<Documents.Domain.DocumentListLayout> DocumentsListLayout = Setting.Enum<Documents.Domain.DocumentListLayout>(key: "documents-list-layout", Documents.Domain.DocumentListLayout.Flat);
    public static readonly SettingDefinition<Documents.Domain.DocumentSortKey> DocumentsSortKey = Setting.Enum<Documents.Domain.DocumentSortKey>(key: "documents-sort-key", Documents.Domain.DocumentSortKey.DateAdded);
    public static readonly SettingDefinition<bool> DocumentsSortDescending = Setting.Bool(key: "documents-sort-descending", defaultValue: true);
    /// <summary>
    /// Pane width defaults to 340. Like every int setting, it is stored as invariant-culture text.
    /// </summary>
    public static readonly SettingDefinition<int> DocumentsMasterPaneWidth = Setting.Int(key: "documents-master-pane-width", defaultValue: 340);
    public static readonly SettingDefinition<bool> DocumentsMasterPaneCollapsed = Setting.Bool(key: "documents-master-pane-collapsed", defaultValue: false);
    public static readonly SettingDefinition<Documents.Domain.DocumentDetailTab> DocumentsDefaultDetailTab = Setting.Enum<Documents.Domain.DocumentDetailTab>(key: "documents-default-detail-tab", Documents.Domain.DocumentDetailTab.Preview);

    public static readonly SettingDefinition<bool> PrisonMinistryEnabled = Setting.Bool(key: "prison-ministry-enabled", defaultValue: false);

    /// <summary>
    /// Automatic backup defaults to enabled, at the Startup moment, with Daily frequency.
    /// </summary>
    public static readonly SettingDefinition<bool> AutoBackupEnabled = Setting.Bool(key: "auto-backup-enabled", defaultValue: true);
    public static readonly SettingDefinition<Shared.DatabaseBackup.AutoBackupMoment> AutoBackupMoment = Setting.Enum<Shared.DatabaseBackup.AutoBackupMoment>(key: "auto-backup-moment", Shared.DatabaseBackup.AutoBackupMoment.Startup);
    public static readonly SettingDefinition<Shared.DatabaseBackup.AutoBackupFrequency> AutoBackupFrequency = Setting.Enum<Shared.DatabaseBackup.AutoBackupFrequency>(key: "auto-backup-frequency", Shared.DatabaseBackup.AutoBackupFrequency.Daily);
    /// <summary>
    /// No default folder, so reads return null until a folder is saved.
    /// </summary>
    public static readonly SettingDefinition<string?> AutoBackupFolder = Setting.String(key: "auto-backup-folder");
    public static readonly SettingDefinition<bool> AutoBackupIncludeDocumentFiles = Setting.Bool(key: "auto-backup-include-document-files", defaultValue: false);
    public static readonly SettingDefinition<string?> AutoBackupProtectedPassword = Setting.String(key: "auto-backup-protected-password");
    /// <summary>
    /// Defaults to 5. As with the other int settings, reading enforces no minimum.
    /// </summary>
    public static readonly SettingDefinition<int> AutoBackupMaxCount = Setting.Int(key: "auto-backup-max-count", defaultValue: 5);
}
