/*
 * Carries an airport id and runway id together as one value-compared record.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;

public record CenterlineInfo(string AirportId, string RunwayId);
