/*
 * Contract for precipitation regions: one ERAM list, plus STARS lists selected by level and
 * facility.
 */
namespace Quamerio.Nas.Crc.Weather;

public interface INexradRepository
{
    List<PrecipitationRegion> EramPrecipitationRegions { get; }

    List<PrecipitationRegion> GetStarsPrecipitationRegionsByLevel(PrecipitationLevel level, string facilityId);

    bool StarsPrecipitationAvailableForLevel(PrecipitationLevel level, string facilityId);
}

/// <summary>
/// Light1 to Extreme and StarsLevel1 to StarsLevel6 form two separate ranges within one enum.
/// </summary>
public enum PrecipitationLevel
{
    None,
    Light1,
    Light2,
    Light3,
    Moderate,
    Heavy,
    Extreme,
    StarsLevel1,
    StarsLevel2,
    StarsLevel3,
    StarsLevel4,
    StarsLevel5,
    StarsLevel6
}
