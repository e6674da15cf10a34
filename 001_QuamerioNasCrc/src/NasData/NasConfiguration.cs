/*
 * Defines the shape of the NAS configuration JSON: base URLs for data resources, serial numbers
 * paired with data-file URLs, and the list of environments.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Quamerio.Nas.Crc.NasData;

public record NasConfiguration(
    string DataApiBaseUrl,
    string QuamerioStatusUrl,
    string AliasesBaseUrl,
    string VideoMapBaseUrl,
    string TowerCabImagesBaseUrl,
    int AircraftSpecsSerial,
    string AircraftSpecsUrl,
    int AircraftCwtSerial,
    string AircraftCwtUrl,
    int NavDataSerial,
    string NavDataUrl,
    List<NasEnvironment> Environments);
