namespace Quamerio.Nas.Messaging.Entities;

public enum StripItemType
{
    /// <summary>
    ///     A printed departure strip. Use when the controller completes the writing process in addition to printing the strip.
    /// </summary>
    DepartureStrip,
    /// <summary>
    ///     A printed arrival strip. Use when the controller completes the writing process in addition to printing the strip.
    /// </summary>
    ArrivalStrip,
    /// <summary>
    /// The separator and blank items below have no summaries. Their wire values depend on their
    /// position after the two printed strips, so keep this order.
    /// </summary>
    HandwrittenSeparator,
    WhiteSeparator,
    RedSeparator,
    GreenSeparator,

    /// <summary>
    ///     Left half of a printed departure/arrival strip.
    /// </summary>
    HalfStripLeft,
    /// <summary>
    ///     Right half of a printed departure/arrival strip.
    /// </summary>
    HalfStripRight,
    BlankStrip
}
