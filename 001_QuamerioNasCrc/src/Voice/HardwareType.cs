/*
 * Enumerations for the voice client and its sessions. Members without explicit values are numbered
 * from zero in declaration order, so inserting or reordering members changes the integers that
 * SetHardware and EventCallback exchange with native code.
 */
namespace Quamerio.Nas.Crc.Voice;

public enum HardwareType
{
    SchmidEd137b,
    RockwellCollins2100,
    Garex220
}

public enum TransceiverSetType
{
    Primary,
    Extension,
    Secondary
}

public enum ApiSessionError
{
    NoError,
    ConnectionError,
    BadRequestOrClientIncompatible,
    RejectedCredentials,
    BadPassword,
    OtherRequestError,
    InvalidAuthToken,
    AuthTokenExpiryTimeInPast
}

public enum VoiceSessionError
{
    NoError,
    UdpChannelError,
    BadResponseFromApiServer,
    Timeout
}

/// <summary>
/// Values are pinned to 0, 1 and 2 so they match what GetPlaybackChannel returns as a plain int.
/// </summary>
public enum PlaybackChannel
{
    Both = 0,
    Left = 1,
    Right = 2
}

public enum ClientEventType
{
    ApiServerConnected,
    ApiServerDisconnected,
    ApiServerError,
    VoiceServerConnected,
    VoiceServerDisconnected,
    VoiceServerChannelError,
    VoiceServerError,
    PttOpen,
    PttClosed,
    StationAliasesUpdated,
    StationTransceiversUpdated,
    FrequencyRxBegin,
    FrequencyRxEnd,
    StationRxBegin,
    StationRxEnd,
    AudioError,
    VccsReceived,
    StationDataReceived,
    InputDeviceError,
    AudioDisabled,
    AudioDeviceStoppedError
}
