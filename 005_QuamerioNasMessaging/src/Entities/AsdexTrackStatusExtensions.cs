namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Contains extensions to make it easier to work with AsdexTrackStatus values.
/// </summary>
public static class AsdexTrackStatusExtensions
{
    /// <summary>
    /// Gets whether the track is currently coasting.
    /// </summary>
    public static bool IsCoasting(this AsdexTrackStatus s) => s is AsdexTrackStatus.Coasting or AsdexTrackStatus.CoastingVisible;

    /// <summary>
    /// Gets whether the track shows up on standard displays (e.g. STARS/ASDEX) and should be dispatched.
    /// </summary>
    public static bool IsDisplayed(this AsdexTrackStatus s) => s
        is AsdexTrackStatus.Unassociated
        or AsdexTrackStatus.Associated
        or AsdexTrackStatus.ManuallyTagged
        or AsdexTrackStatus.CoastingVisible
        or AsdexTrackStatus.Suspended;

    /// <summary>
    /// Gets whether the track is correlated with a target, but might not be displayed (e.g. coasting).
    /// </summary>
    public static bool IsCorrelatedWithTarget(this AsdexTrackStatus s) => s
        is AsdexTrackStatus.Unassociated
        or AsdexTrackStatus.Associated
        or AsdexTrackStatus.ManuallyTagged
        or AsdexTrackStatus.Suspended;
}
