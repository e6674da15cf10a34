using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when a <see cref="DataBlockTraitArea" /> is modified by the user.
/// </summary>
/// <param name="DataBlockArea">The area that has been edited.</param>
/// <param name="WindowId">The ID of the window that the area was edited on.</param>
/// <param name="NewArea">Whether this is a new area entirely.</param>
public record DbTraitAreaEdited(DataBlockTraitArea DataBlockArea, string WindowId, bool NewArea = false) : IScopedEvent;
