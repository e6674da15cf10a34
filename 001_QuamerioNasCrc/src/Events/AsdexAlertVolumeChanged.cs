namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the volume setting of <see cref="ViewModels.Asdex.AsdexAlertViewModel" />
///     has been changed by the user.
/// </summary>
/// <param name="NewVolume">The new volume that the alert was changed to.</param>
public record AsdexAlertVolumeChanged(int NewVolume) : IScopedEvent;
