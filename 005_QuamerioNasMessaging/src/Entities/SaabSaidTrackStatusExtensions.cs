using MessagePack;

namespace Quamerio.Nas.Messaging.Entities
{
  /// <summary>
  /// The three checks partition statuses: CoastingVisible is both coasting and displayed but never
  /// correlated; Coasting is only coasting; the four target-backed statuses are displayed and
  /// correlated. Any status not listed, including new enum members, falls to false in both
  /// switches, so a new displayed status must be added to each switch explicitly.
  /// </summary>
  public static class SaabSaidTrackStatusExtensions
  {
    /// <summary>
    /// A track that, within the long period, is coasting or is displayed as a coast.
    /// A track that's coasting counts as a coast<br />
    /// A track where the underlying target is lost, but
    /// the track is displayed as a result of a tag
    /// operation counts as a coast.
    /// See also CoastingVisible here.
    /// </summary>
    public static bool IsCoasting(this SaabSaidTrackStatus s) => s == SaabSaidTrackStatus.Coasting || s == SaabSaidTrackStatus.CoastingVisible;

    /// <summary>
    /// A track that is currently displayed, whether it be a coast or an active track.
    /// A track that's coasting counts as a coast
    /// A track where the underlying target is lost, but
    /// the track is displayed as a result of a tag
    /// operation counts as a coast.
    /// </summary>
    public static bool IsDisplayed(this SaabSaidTrackStatus s) => s switch
    {
      // Coasts can be manually displayed - status is set to CoastingVisible
      SaabSaidTrackStatus.CoastingVisible => true,
      SaabSaidTrackStatus.Unassociated => true,
      SaabSaidTrackStatus.Associated => true,
      SaabSaidTrackStatus.ManuallyTagged => true,
      SaabSaidTrackStatus.Suspended => true,
      _ => false,
    };

    /// <summary>
    /// A track where a primary radar target is currently correlated with it.
    /// </summary>
    public static bool IsCorrelatedWithTarget(this SaabSaidTrackStatus s) => s switch
    {
      SaabSaidTrackStatus.Unassociated => true,
      SaabSaidTrackStatus.Associated => true,
      SaabSaidTrackStatus.ManuallyTagged => true,
      SaabSaidTrackStatus.Suspended => true,
      _ => false,
    };
  }
}
