namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;

/// <summary>
/// The verdict of the pioneer analysis: the three computed statuses, then the two set by the
/// reviewer's excuse flags. Stored as an integer in a status override.
/// </summary>
public enum PioneerAnalysisStatus
{
    NaDobrejDrodze,
    PonizejSredniej,
    PonizejProguRocznego,
    OkazanoSzczegolneWzgledy,
    OgraniczoneMozliwosci,
}
