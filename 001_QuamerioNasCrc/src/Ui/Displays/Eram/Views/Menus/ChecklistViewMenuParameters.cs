namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

/// <summary>
/// Parameters for a <see cref="ChecklistViewMenu" />.
/// </summary>
/// <param name="Title">The <see cref="ChecklistSettings.Title" /> of the checklist.</param>
public record ChecklistViewMenuParameters(string Title) : IMenuParameters;
