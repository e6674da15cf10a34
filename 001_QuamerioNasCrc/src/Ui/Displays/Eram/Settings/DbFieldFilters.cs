/*
 * Each of the eleven filters owns one bit, from NonRvsm = 1 up to DelayRdb = 1024, so they combine
 * with OR; for example, NonRvsm | Destination = 3.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

[Flags]
public enum DbFieldFilters
{
    None = 0,
    NonRvsm = 1 << 0,
    Destination = 1 << 1,
    AircraftData = 1 << 2,
    BcastFlid = 1 << 3,
    PortalFence = 1 << 4,
    NonAdsb = 1 << 5,
    SatComm = 1 << 6,
    TfmReroute = 1 << 7,
    CrrRdb = 1 << 8,
    StaRdb = 1 << 9,
    DelayRdb = 1 << 10,
}
