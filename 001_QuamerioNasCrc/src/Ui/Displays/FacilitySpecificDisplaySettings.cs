namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// Settings of a display that shows one facility.
/// </summary>
public abstract class FacilitySpecificDisplaySettings : DisplaySettings
{
    public string FacilityId { get; set; } = "";
}
