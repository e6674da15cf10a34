/*
 * Enumerates six texture load states; Disabled is first, so it is the default.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

public enum TextureLoadStatus
{
    Disabled,
    Loading,
    Loaded,
    Available,
    NotFound,
    Failed,
}
