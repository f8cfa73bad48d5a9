using JwPdfManagement.Documents.S21;
using Ms = JwPdfManagement.Documents.S21.ServiceMonth;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Monatsdatensatz eines Verkündigers (Spalte im S-21-Formular).
/// </summary>
/// <param name="ServiceMonthKey">PDF-Formularfeld-Schlüssel des Monats.</param>
/// <param name="MonthName">Anzeigename des Monats (z. B. „September").</param>
/// <param name="Participation">Teilnahme.</param>
/// <param name="BibleStudies">Anzahl Bibelstudien.</param>
/// <param name="AuxiliaryPioneer">Hilfspionier.</param>
/// <param name="Hours">Verkündigungsstunden.</param>
/// <param name="Remarks">Bemerkung.</param>
public sealed record MonthlyRecord(
    Ms ServiceMonthKey,
    string MonthName,
    ServiceParticipation Participation,
    string BibleStudies,
    bool AuxiliaryPioneer,
    int? Hours,
    string Remarks,
    int? OtherActivityHours = null,
    string? OtherActivityDescription = null,
    int? IllnessDays = null,
    int? VacationDays = null);
