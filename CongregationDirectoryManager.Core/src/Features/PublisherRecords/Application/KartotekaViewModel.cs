/*
 * Coordinates three child view models behind a two-tab view and exposes one status line taken from
 * whichever tab is active. The constructor restores the saved tab before it subscribes to the
 * children. Changing the selected publisher refreshes the documents, and losing all documents
 * while on the Documents tab moves the selection back to personal data. Each later tab change is
 * written back to settings.
 */
using System;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.Settings.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

public sealed partial class KartotekaViewModel : ObservableObject
{
    private readonly ISettingsStore _settings;
    /// <summary>
    /// True only while the constructor restores the saved tab, so the tab-change hook does not
    /// write the value it just read back to settings.
    /// </summary>
    private bool _loadingTab;

    public KartotekaViewModel(
        PublisherListViewModel publishers,
        PersonalDataViewModel personalData,
        PublisherDocumentsViewModel documents,
        ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(publishers);
        ArgumentNullException.ThrowIfNull(personalData);
        ArgumentNullException.ThrowIfNull(documents);
        ArgumentNullException.ThrowIfNull(settings);

        Publishers = publishers;
        PersonalData = personalData;
        Documents = documents;
        _settings = settings;

        _loadingTab = true;
        try
        {
            // Goes through the generated setter, so the tab-change hook runs when the stored index
            // differs from the default 0.
            SelectedTabIndex = (int)settings.Get<KartotekaTab>(AppSettingKeys.KartotekaActiveTab);
        }
        finally
        {
            _loadingTab = false;
        }

        PersonalData.PropertyChanged += OnInnerPropertyChanged;
        Documents.PropertyChanged += OnInnerPropertyChanged;
        Publishers.PropertyChanged += OnPublishersPropertyChanged;
    }

    public PublisherListViewModel Publishers { get; }

    public PersonalDataViewModel PersonalData { get; }

    public PublisherDocumentsViewModel Documents { get; }

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText))] private int _selectedTabIndex;

    public string StatusText => ActiveTab == KartotekaTab.Documents
        ? Documents.StatusText
        : PersonalData.StatusText;

    /// <summary>
    /// Any index other than 1 maps to PersonalData, so both 0 and an out-of-range 5 give
    /// PersonalData.
    /// </summary>
    private KartotekaTab ActiveTab => SelectedTabIndex == 1
        ? KartotekaTab.Documents
        : KartotekaTab.PersonalData;

    public void RefreshDocuments()
    {
        Documents.Refresh();
        EnsureActiveTabIsOffered();
    }

    /// <summary>
    /// Moves the selection off the Documents tab when it has no documents to offer.
    /// </summary>
    private void EnsureActiveTabIsOffered()
    {
        if (ActiveTab == KartotekaTab.Documents && !Documents.HasDocuments)
            SelectedTabIndex = (int)KartotekaTab.PersonalData;
    }

    private void OnPublishersPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(PublisherListViewModel.SelectedRow))
            RefreshDocuments();
    }

    private void OnInnerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // This check comes before the StatusText filter so that a HasDocuments change is acted on
        // and is not dropped.
        if (sender == Documents && e.PropertyName == nameof(PublisherDocumentsViewModel.HasDocuments))
        {
            EnsureActiveTabIsOffered();
            return;
        }

        if (e.PropertyName != nameof(StatusText))
            return;

        // Only the visible tab's StatusText changes are re-raised; updates from the hidden child
        // are ignored.
        var forwarded = ActiveTab == KartotekaTab.Documents ? (INotifyPropertyChanged)Documents : PersonalData;
        if (sender == forwarded)
            OnPropertyChanged(nameof(StatusText));
    }

    partial void OnSelectedTabIndexChanged(int value)
    {
        // Runs even during the constructor's restore, so Documents.IsActive matches the restored
        // tab.
        Documents.IsActive = ActiveTab == KartotekaTab.Documents;

        if (_loadingTab)
            return;

        _settings.Set(AppSettingKeys.KartotekaActiveTab, ActiveTab);
    }
}
