using Quamerio.Nas.Crc.Ui.Sounds;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Each display adds the alert it wants sounded; the sound manager reads the list after publishing.
/// </summary>
public record AudibleAlertRequested(List<SoundEvent> RequestedAlerts) : IGlobalEvent;
