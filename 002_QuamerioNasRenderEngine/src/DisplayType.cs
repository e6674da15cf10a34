/*
 * Lists the display kinds that IEngineSettings.DisplayType can report.
 */
namespace Quamerio.Nas.Render.Engine;

public enum DisplayType
{
    Eram,
    Stars,
    SaabSaid,
    Asdex,
    TowerCab,
    Browser
}
