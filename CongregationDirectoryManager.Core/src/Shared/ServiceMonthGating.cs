namespace CongregationDirectoryManager.Core.Shared;

/// <summary>
/// Pure per-month gating rules shared by view-models that edit per-month S-21
/// data. All methods are side-effect-free.
/// </summary>
public static class ServiceMonthGating
{
    /// <summary>
    /// <c>true</c> when 0-based service month <paramref name="ordinal"/> lies
    /// before the publisher joined
    /// (<paramref name="serviceStartMonth"/> is the first month in service).
    /// </summary>
    public static bool IsBeforeServiceStart(int? serviceStartMonth, int ordinal)
        => new ServiceBounds(serviceStartMonth).IsBeforeStart(ordinal);

    /// <summary>
    /// <c>true</c> when the publisher is out of service for the month (before
    /// their join, after an interim transfer, or after removal).
    /// </summary>
    public static bool IsOutsideService(ServiceBounds bounds, int ordinal)
        => bounds.IsOutside(ordinal);

    /// <summary>
    /// <c>true</c> when the publisher is a full-time appointed pioneer and
    /// <paramref name="ordinal"/> falls inside their pioneer period.
    /// </summary>
    public static bool IsPioneerMonth(bool isFullTimeAppointed, PioneerServicePeriod period, int ordinal)
        => isFullTimeAppointed && period.IsPioneerMonth(ordinal);

    /// <summary>
    /// The hour cell is open for entry when the month is a pioneer month OR the
    /// publisher is an auxiliary pioneer.
    /// </summary>
    public static bool HoursEditable(bool isPioneerMonth, bool auxiliaryPioneer)
        => isPioneerMonth || auxiliaryPioneer;

    /// <summary>
    /// Inna służba is offered on pioneer months only, regardless of the
    /// auxiliary indicator.
    /// </summary>
    public static bool InnaSluzbaEditable(bool isPioneerMonth)
        => isPioneerMonth;

    /// <summary>
    /// Choroba applies in the same months as hours.
    /// </summary>
    public static bool ChorobaApplicable(bool isPioneerMonth, bool auxiliaryPioneer)
        => HoursEditable(isPioneerMonth, auxiliaryPioneer);
}
