namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

/// <summary>
/// Binary color group types.
/// </summary>
public enum Bcg
{
    /// <summary>
    /// Each member is a group of display elements whose brightness or colour is set together.
    /// </summary>
    Background,
    Cursor,
    Text,
    PairedTarget,
    UnpairedTarget,
    PairedHistory,

    UnpairedHistory,

    /// <summary>
    /// LDBs that are not SLDBs.
    /// </summary>
    Ldb,

    Weather,

    Nexrad,

    SystemBrightness,

    /// <summary>
    /// Button background.
    /// </summary>
    Button,
    Border,
    Toolbar,
    ToolbarBorder,
    ActiveBorderBorder,

    /// <summary>
    /// FDBs that are not non-CDBs.
    /// </summary>
    Fdb,

    SatComm,
    OnFreq,
    Fence,
    DbFel,
    Outage,
    NonAdsb,

    /// <summary>
    /// One group per GeoMap, from 1 to 40, matching the 40 bits in MapFilters.
    /// </summary>
    MapGroup1,
    MapGroup2,
    MapGroup3,
    MapGroup4,
    MapGroup5,
    MapGroup6,
    MapGroup7,
    MapGroup8,
    MapGroup9,
    MapGroup10,
    MapGroup11,
    MapGroup12,
    MapGroup13,
    MapGroup14,
    MapGroup15,
    MapGroup16,
    MapGroup17,
    MapGroup18,
    MapGroup19,
    MapGroup20,
    MapGroup21,
    MapGroup22,
    MapGroup23,
    MapGroup24,
    MapGroup25,
    MapGroup26,
    MapGroup27,
    MapGroup28,
    MapGroup29,
    MapGroup30,
    MapGroup31,
    MapGroup32,
    MapGroup33,
    MapGroup34,
    MapGroup35,
    MapGroup36,
    MapGroup37,
    MapGroup38,
    MapGroup39,
    MapGroup40,

    /// <summary>
    /// Derived is the last member and does not belong to any single group.
    /// </summary>
    Derived,
}
