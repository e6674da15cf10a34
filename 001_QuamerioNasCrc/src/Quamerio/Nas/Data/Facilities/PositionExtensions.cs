using System;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Data.Facilities;

public static class PositionExtensions
{
    /// <summary>
    /// ASDE-X and tower cab accept every position, so the facility-level check decides them. Browser
    /// never matches, and an undefined enum value throws.
    /// </summary>
    public static bool IsValidForDisplayType(this Position position, DisplayType displayType)
    {
        return displayType switch
        {
            DisplayType.Eram => position.EramConfiguration != null,
            DisplayType.Stars => position.StarsConfiguration != null,
            DisplayType.Asdex => true,
            DisplayType.TowerCab => true,
            DisplayType.Browser => false,
            _ => throw new ArgumentOutOfRangeException(nameof(displayType))
        };
    }
}
