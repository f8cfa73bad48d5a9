/*
 * Holds one month's group of analysis members, with a header text built once in the constructor
 * from the month label and the member count.
 */
using System.Collections.Generic;
using System.Globalization;

namespace CongregationDirectoryManager.Core.Features.Reports.CongregationAnalysis.Application;

// Osoby pogrupowane po miesiacu; naglowek pokazuje etykiete miesiaca i liczbe osob.
public sealed class CongregationAnalysisAuxMonthViewModel
{
    public CongregationAnalysisAuxMonthViewModel(string monthLabel, IReadOnlyList<CongregationAnalysisMemberViewModel> members)
    {
        MonthLabel = monthLabel;
        Members = members;
        // The count uses invariant culture and is fixed at construction; for example, label "Maj"
        // with 4 members gives "Maj (4)".
        HeaderText = monthLabel + " (" + members.Count.ToString(CultureInfo.InvariantCulture) + ")";
    }

    public string MonthLabel { get; }

    public string HeaderText { get; }

    public IReadOnlyList<CongregationAnalysisMemberViewModel> Members { get; }
}
