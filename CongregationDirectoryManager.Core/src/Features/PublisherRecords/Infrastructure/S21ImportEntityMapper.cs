/*
 * Turns parsed S21 import data into Entity Framework entities: a new publisher, and a service-year
 * card with its month records. It also resolves the service year for the card, reusing an existing
 * year row (restoring it if soft-deleted) or adding a new one to the context. IsFirstRestSwap is a
 * separate name check that compares two names token by token after diacritic folding.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

internal static class S21ImportEntityMapper
{
    /// <summary>
    /// Address is set to an empty string, and both timestamps take the caller's now.
    /// </summary>
    public static PublisherEntity NewPublisher(ParsedPublisher parsed, DateTime now) => new()
    {
        IdentityHash = parsed.IdentityHash,
        DisplayName = parsed.DisplayName,
        PersonName = parsed.PersonName,
        DateOfBirth = parsed.DateOfBirth,
        DateOfBaptism = parsed.DateOfBaptism,
        Gender = parsed.Gender,
        Address = "",
        CreatedAtUtc = now,
        UpdatedAtUtc = now,
    };

    public static ServiceYearCardEntity NewCard(
        ParsedPublisher parsed,
        ServiceYearEntity serviceYear,
        int? serviceGroupId,
        int? correctedFromYear)
    {
        var card = new ServiceYearCardEntity
        {
            ServiceYear = serviceYear,
            ServiceGroupId = serviceGroupId,
            Hope = parsed.Hope,
            Appointments = parsed.Appointments,
            TotalRemarks = parsed.TotalRemarks,
            FormVersion = parsed.FormVersion,
            CorrectedFromYear = correctedFromYear,
            SourcePdfPath = parsed.SourcePdfPath,
        };

        foreach (MonthlyRecord month in parsed.Months)
        {
            card.Months.Add(NewMonth(month));
        }

        return card;
    }

    public static MonthlyRecordEntity NewMonth(MonthlyRecord month) => new()
    {
        ServiceMonth = ServiceMonthOrdinal.ToOrdinal(month.ServiceMonthKey),
        Participation = month.Participation,
        BibleStudies = month.BibleStudies,
        AuxiliaryPioneer = month.AuxiliaryPioneer,
        Hours = month.Hours,
        Remarks = month.Remarks,
    };

    /// <summary>
    /// IgnoreQueryFilters makes soft-deleted years visible, so a deleted year is reused and
    /// restored rather than a second row being added for the same Year. New rows are only added to
    /// the context and nothing is saved here. CreatedAtUtc is set only on a new row.
    /// </summary>
    public static ServiceYearEntity ResolveServiceYear(CdmDbContext db, int year, DateTime now)
    {
        ServiceYearEntity? entity = db.ServiceYears
            .IgnoreQueryFilters()
            .FirstOrDefault(y => y.Year == year);

        if (entity is null)
        {
            entity = new ServiceYearEntity
            {
                Year = year,
                Origin = ServiceYearOrigin.Imported,
                CreatedAtUtc = now,
            };
            db.ServiceYears.Add(entity);
            return entity;
        }

        // Restoring clears both the flag and the deletion time, so the year reappears under the
        // normal query filters once the caller saves.
        if (entity.IsDeleted)
        {
            entity.IsDeleted = false;
            entity.DeletedAtUtc = null;
        }

        return entity;
    }

    /// <summary>
    /// Returns true when one name equals the other with its first word moved to the end. Example:
    /// "Anna Maria Smith" and "Maria Smith Anna" fold to [Anna, Maria, Smith] and [Maria, Smith,
    /// Anna]. Rotating the first list gives the second, so the result is true. Checking both
    /// directions also matches "Smith Anna Maria".
    /// </summary>
    public static bool IsFirstRestSwap(string? a, string? b)
    {
        string[] ta = FoldNameTokens(a);
        string[] tb = FoldNameTokens(b);

        // Names with different word counts, or with fewer than two words, never count as a swap.
        // Null or blank names give zero tokens.
        if (ta.Length != tb.Length || ta.Length < 2)
        {
            return false;
        }

        return RotateFirstToEndEquals(ta, tb) || RotateFirstToEndEquals(tb, ta);
    }

    private static string[] FoldNameTokens(string? rawName)
    {
        if (string.IsNullOrWhiteSpace(rawName))
        {
            return [];
        }

        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs of
        // spaces. Tokens are later compared ordinally, so any case difference that Fold leaves in
        // place keeps names apart.
        return DiacriticFolding.Fold(rawName).Split(null as char[], StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Checks that target[i] equals source[i + 1] for every position but the last, and that
    /// target's last token equals source[0]. The caller guarantees both arrays have the same length
    /// of at least two.
    /// </summary>
    private static bool RotateFirstToEndEquals(string[] source, string[] target)
    {
        for (int i = 0; i < source.Length - 1; i++)
        {
            if (!string.Equals(target[i], source[i + 1], StringComparison.Ordinal))
            {
                return false;
            }
        }

        return string.Equals(target[^1], source[0], StringComparison.Ordinal);
    }
}
