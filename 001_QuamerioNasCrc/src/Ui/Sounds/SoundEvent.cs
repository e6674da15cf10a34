/*
 * Enumerates fifteen sound events, from chat and handoffs to alerts; AtcChat is the default.
 */
namespace Quamerio.Nas.Crc.Ui.Sounds;

public enum SoundEvent
{
    AtcChat,
    Broadcast,
    ConflictAlert,
    Msaw,
    Error,
    HandoffAccepted,
    HandoffRequest,
    Pointout,
    PrivateMessage,
    RadioMessage,
    Release,
    Failure,
    SpecialCode,
    Mci,
    TextOverride,
}
