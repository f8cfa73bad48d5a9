using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// The shared active-service-year provider (AD-15): in-memory read state, persistent across
/// restarts through the settings store (AD-13) — the stored value initialises the state,
/// falling back to the most recent year, else 0 ("no year selected").
/// </summary>
public sealed class EfActiveServiceYearProvider : IActiveServiceYearProvider
{
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly ISettingsStore _settings;
    private readonly Lock _lock = new();
    private int _activeYear;
    private bool _initialised;

    /// <summary>Creates the provider over its database factory and settings store.</summary>
    public EfActiveServiceYearProvider(IDbContextFactory<CdmDbContext> factory, ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(settings);

        _factory = factory;
        _settings = settings;
    }

    /// <summary>Raised after <see cref="SetActiveYear"/> changes the value.</summary>
    public event EventHandler? ActiveYearChanged;

    /// <summary>
    /// The active service year, initialised on first read from the stored setting when it names
    /// a selector-visible registry year, else the most recent selector-visible year, else
    /// <c>0</c>. A corrected value is written back to the settings store.
    /// </summary>
    public int ActiveYear
    {
        get
        {
            EnsureInitialised();
            return _activeYear;
        }
    }

    /// <summary>
    /// Sets the active service year. Any positive <paramref name="year"/> must denote a
    /// selector-visible registry year (AD-47); <c>0</c> means no year selected. Raises
    /// <see cref="ActiveYearChanged"/> only when the value actually changes.
    /// </summary>
    public void SetActiveYear(int year)
    {
        // Initialise first, or a 0 passed before the first read would equal the default field and
        // return without being persisted.
        EnsureInitialised();
        // This is checked against the database on every call, and 0 is always accepted.
        if (year != 0 && !IsSelectorVisibleYear(year))
            throw new ArgumentOutOfRangeException(
                nameof(year),
                year,
                "Active service year must be a selector-visible registry year (an existing year) or 0 for 'no year selected'.");

        bool changed;
        using (_lock.EnterScope())
        {
            // An unchanged value returns here, so neither the settings write nor the event
            // happens.
            if (_activeYear == year)
                return;

            _activeYear = year;
            changed = true;
        }

        // The settings write and the event run after the lock is released, so handlers never run
        // while holding it.
        _settings.Set(AppSettingKeys.ActiveServiceYear, year);
        if (changed)
            ActiveYearChanged?.Invoke(this, EventArgs.Empty);
    }

    private bool IsSelectorVisibleYear(int year)
    {
        using var context = _factory.CreateDbContext();
        return context.ServiceYears
            .Where(ServiceYearEntity.SelectorVisible)
            .Any(y => y.Year == year);
    }

    private void EnsureInitialised()
    {
        if (_initialised)
            return;

        using var scope = _lock.EnterScope();
        // This is checked again under the lock so that concurrent first reads load the setting
        // only once.
        if (_initialised)
            return;

        var stored = _settings.Get<int>(AppSettingKeys.ActiveServiceYear);
        using var context = _factory.CreateDbContext();
        var selectable = context.ServiceYears
            .Where(ServiceYearEntity.SelectorVisible)
            .Select(y => y.Year)
            .ToHashSet();

        // Example: a stored 2023 with visible years {2024, 2025} falls back to 2025, which is
        // written back. No visible years gives 0.
        if (stored > 0 && selectable.Contains(stored))
        {
            _activeYear = stored;
        }
        else
        {
            _activeYear = selectable.Count == 0 ? 0 : selectable.Max();
            // The write happens only when the value differs, so a stored 0 with no years causes no
            // write on every start.
            if (_activeYear != stored)
                _settings.Set(AppSettingKeys.ActiveServiceYear, _activeYear);
        }

        _initialised = true;
    }
}
