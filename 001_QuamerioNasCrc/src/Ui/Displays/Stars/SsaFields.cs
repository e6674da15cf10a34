/*
 * Bit flags naming SSA fields, each a separate power of two, so any set of fields fits in one int.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

[Flags]
public enum SsaFields
{
    None = 0,
    Weather = 1,
    Time = 2,
    AltimeterSetting = 4,
    ServiceLevelStatus = 8,
    SectorPlan = 16,
    RadarSite = 32,
    BeaconCodes = 64,
    SpcCodes = 128,
    SystemOff = 256,
    Range = 512,
    PtlLength = 1024,
    AltitudeFilters = 2048,
    NasLinkStatus = 4096,
    AirportInfo = 8192,
    ModeOfOperation = 16384,
    TestTargets = 32768,
    WeatherHistory = 65536,
    QuickLook = 131072,
    TwOff = 262144,
    KeyboardConsolidation = 524288,
    KeyboardOff = 1048576,
    Crda = 2097152,
    /// <summary>
    /// Equals 2^22 − 1, every one of the 22 flags above; a new flag also needs this value raised.
    /// </summary>
    All = 4194303
}
