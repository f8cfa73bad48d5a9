/*
 * Backs a collapsible pioneer summary panel. Until Update runs, goal, threshold and texts show
 * PioneerGoalSettings.Default values, with dashes for figures. Update hides the panel unless the
 * publisher has the RegularPioneer appointment flag. Otherwise it maps each monthly record to a
 * PioneerMonthInput keyed by month ordinal and passes them to PioneerAnalysisCalculator up to its
 * last window ordinal. It then fills the display strings, the progress value and one of three
 * status flags from the result.
 */
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;
using Strings = CongregationDirectoryManager.Core.Localization.Strings;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;

public sealed partial class PioneerMiniAnalysisViewModel : ObservableObject
{
	[ObservableProperty]
	public partial bool IsCollapsed { get; set; } = true;

	[ObservableProperty]
	public partial string ServiceHoursDisplay { get; private set; } = "—";

	[ObservableProperty]
	public partial string CreditedDisplay { get; private set; } = "—";

	[ObservableProperty]
	public partial string AverageDisplay { get; private set; } = "—";

	[ObservableProperty]
	public partial string ForecastDisplay { get; private set; } = "—";

	[ObservableProperty]
	public partial string StatusLabel { get; private set; } = "";

	[ObservableProperty]
	public partial double ProgressValue { get; private set; }

	[ObservableProperty]
	public partial int ThresholdSum { get; private set; }

	[ObservableProperty]
	public partial int ProratedGoal { get; private set; } = PioneerGoalSettings.Default.AnnualGoal;

	[ObservableProperty]
	public partial int ProratedThreshold { get; private set; } = PioneerGoalSettings.Default.ContinuationThreshold;

	[ObservableProperty]
	public partial string SubtitleText { get; private set; } = BuildSubtitle(PioneerGoalSettings.Default);

	[ObservableProperty]
	public partial string ContinuationTooltip { get; private set; } = BuildContinuationTooltip(PioneerGoalSettings.Default);

	[ObservableProperty]
	public partial bool StatusIsGood { get; private set; }

	[ObservableProperty]
	public partial bool StatusIsAvg { get; private set; }

	[ObservableProperty]
	public partial bool StatusIsBelow { get; private set; }

	[ObservableProperty]
	public partial bool IsVisible { get; private set; }

	/// <summary>
	/// Computed from IsCollapsed; OnIsCollapsedChanged raises its change notification, without
	/// which bindings to IsExpanded would not refresh.
	/// </summary>
	public bool IsExpanded => !IsCollapsed;

	[RelayCommand]
	private void Toggle() => IsCollapsed = !IsCollapsed;

	partial void OnIsCollapsedChanged(bool value) => OnPropertyChanged(nameof(IsExpanded));

	public void Update(Publisher publisher, PioneerGoalSettings goals)
	{
		// Hiding leaves every other property at its previous value.
		if (publisher is null || !publisher.Details.Appointments.HasFlag(JwPdfManagement.Documents.S21.AppointmentType.RegularPioneer))
		{
			IsVisible = false;
			return;
		}

		IsVisible = true;
		SubtitleText = BuildSubtitle(goals);
		ContinuationTooltip = BuildContinuationTooltip(goals);

		var monthInputs = publisher.Details.Months
			.Select(m => new PioneerMonthInput(
				ServiceMonthOrdinal.ToOrdinal(m.ServiceMonthKey), m.Hours, m.OtherActivityHours, m.Participation))
			.ToList();

		var period = publisher.Details.EffectivePioneerPeriod;
		var result = PioneerAnalysisCalculator.Compute(monthInputs, PioneerAnalysisCalculator.LastWindowOrdinal, period, goals);

		bool hasReports = result.ReportedMonths > 0;
		// A calculator goal of zero or less falls back to the full annual goal.
		int displayedGoal = result.ProratedGoal > 0 ? result.ProratedGoal : goals.AnnualGoal;
		// Forecast extends the monthly average over the active pioneer months, rounding halves
		// away from zero: 50.5 over 7 months gives 353.5, shown as 354.
		var forecast = hasReports
			? (int)System.Math.Round(result.AveragePerMonth * result.ActivePioneerMonths, System.MidpointRounding.AwayFromZero)
			: 0;

		ServiceHoursDisplay = hasReports ? Num(result.ServiceHoursYtd) : "—";
		// Credited hours use their own zero test rather than hasReports, so credit alone can still
		// appear.
		CreditedDisplay = result.CreditedHoursYtd == 0 ? "—" : Num(result.CreditedHoursYtd);
		AverageDisplay = hasReports ? result.AveragePerMonth.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) : "—";
		ForecastDisplay = hasReports ? Num(forecast) : "—";
		ThresholdSum = result.ThresholdSumYtd;
		ProratedGoal = displayedGoal;
		ProratedThreshold = result.ProratedThreshold;

		// The progress bar is capped at the goal: goal 600 with a threshold sum of 640 gives 600.
		ProgressValue = System.Math.Min(displayedGoal, result.ThresholdSumYtd);

		// Without reports, or with a forecast below the prorated threshold, the status is
		// PonizejProguRocznego. Otherwise a forecast reaching the goal gives NaDobrejDrodze and
		// anything between gives PonizejSredniej, so threshold 400, goal 600 and forecast 500 land
		// in PonizejSredniej.
		var status = hasReports && forecast >= result.ProratedThreshold
			? (forecast >= displayedGoal ? PioneerAnalysisStatus.NaDobrejDrodze : PioneerAnalysisStatus.PonizejSredniej)
			: PioneerAnalysisStatus.PonizejProguRocznego;

		StatusLabel = PioneerAnalysisStatusNaming.Label(status);
		// Exactly one of the three flags is true after each visible update.
		StatusIsGood = status == PioneerAnalysisStatus.NaDobrejDrodze;
		StatusIsAvg = status == PioneerAnalysisStatus.PonizejSredniej;
		StatusIsBelow = status == PioneerAnalysisStatus.PonizejProguRocznego;
	}

	/// <summary>
	/// Uses invariant culture so the output does not depend on the current culture.
	/// </summary>
	private static string Num(int value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);

	private static string BuildSubtitle(PioneerGoalSettings goals) =>
		string.Format(Strings.PioneerMiniAnalysisSubtitle, Num(goals.AnnualGoal), Num(goals.ContinuationThreshold), Num(goals.MonthlyReference));

	private static string BuildContinuationTooltip(PioneerGoalSettings goals) =>
		string.Format(Strings.PioneerAnalysisContinuationThresholdTooltip, Num(goals.ContinuationThreshold));

}
