namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

/// <summary>
/// Describes font and target sizes.
/// </summary>
public enum FontSize
{
    /// <summary>
    /// Size categories. Some members are text classes, some are numbered levels from Zero to Five,
    /// and some are target or track symbol sizes, all in one enum.
    /// </summary>
    Fdb,
    Toolbar,
    Rdb,
    Ldb,
    Outage,
    Line4,
    Portal,
    Zero,
    One,
    Two,
    Three,
    Four,
    Five,
    Derived,
    PrimaryTarget,
    SpiBeaconTarget,
    MciBeaconTarget,
    VfrBeaconTarget,

    /// <summary>
    /// Related to MCI.
    /// </summary>
    UnpairedMciAlertIneligibleBeaconTarget,

    PairedBeaconTarget,
    ReducedSeparationBeaconTarget,

    /// <summary>
    /// Related to system-added text.
    /// </summary>
    Banner,
    /// <summary>
    /// These track symbol sizes line up with TrackSymbol, with extra members for Hold and Cdb.
    /// </summary>
    FlatTrackSymbol,
    FreeTrackSymbol,
    CoastTrackSymbol,
    HoldTrackSymbol,
    CdbTrackSymbol,
}
