namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

/// <summary>
/// Extra input a view hands to the menu it opens.
/// </summary>
public interface IMenuParameters
{
}
