using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Weather;

/// <summary>
/// One area of precipitation at a level, as polygon rings ready for the display engine.
/// </summary>
public record PrecipitationRegion(PrecipitationLevel Level, List<List<GeoPoint>> Region);
