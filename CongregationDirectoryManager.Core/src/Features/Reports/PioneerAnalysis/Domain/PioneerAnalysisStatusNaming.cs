/*
 * Maps each pioneer analysis status to the Polish label shown in the presentation layer.
 */
namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;

/// <summary>
/// Etykiety statusów analizy porównania dla warstwy prezentacji.
/// </summary>
public static class PioneerAnalysisStatusNaming
{
    /// <summary>
    /// Any status not listed, including undefined enum values, gives an empty string instead of
    /// throwing.
    /// </summary>
    public static string Label(PioneerAnalysisStatus status) => status switch
    {
        PioneerAnalysisStatus.NaDobrejDrodze => "Na dobrej drodze",
        PioneerAnalysisStatus.PonizejSredniej => "Poniżej średniej",
        PioneerAnalysisStatus.PonizejProguRocznego => "Poniżej progu rocznego",
        PioneerAnalysisStatus.OkazanoSzczegolneWzgledy => "Szczególne względy",
        PioneerAnalysisStatus.OgraniczoneMozliwosci => "Ograniczone możliwości",
        _ => ""
    };
}
