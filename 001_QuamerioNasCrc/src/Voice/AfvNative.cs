/*
 * Declares the managed bindings to the native afv_native voice client. Create returns an opaque
 * client handle, and every other call takes that handle as its first argument until Destroy
 * releases it. Strings go in as null-terminated single-byte copies, booleans cross as one byte,
 * and enums cross as their integer values. Text coming back arrives either as a raw pointer or
 * through a callback delegate. The calls cover connection, audio API and device selection,
 * metering, per-frequency transmit and receive state, transceiver data, gain, playback channel and
 * push-to-talk.
 */
using System.Runtime.InteropServices;

namespace Quamerio.Nas.Crc.Voice;

/// <summary>
/// Holds no state of its own; the handle returned by Create belongs to its caller and must not be
/// passed to any call after Destroy.
/// </summary>
internal static class AfvNative
{
    /// <summary>
    /// The library name has no extension, so the runtime probes the platform's usual file names for
    /// it. Each LPStr argument is copied into a temporary native buffer that is freed when the call
    /// returns, so the native side must copy any string it keeps.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_Create")]
    public static extern nint Create([MarshalAs(UnmanagedType.LPStr)] string clientName,
        [MarshalAs(UnmanagedType.LPStr)] string resourcePath,
        [MarshalAs(UnmanagedType.LPStr)] string baseUrl,
        [MarshalAs(UnmanagedType.LPStr)] string logFilePath);

    [DllImport("afv_native", EntryPoint = "ATCClient_Destroy")]
    public static extern void Destroy(nint handle);

    /// <summary>
    /// The one-byte return marshalling matches a C-style bool; the default four-byte Win32 BOOL
    /// would read stray upper bytes, and a false value could then come back as true.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_IsInitialized")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IsInitialized(nint handle);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetCredentials")]
    public static extern void SetCredentials(nint handle,
        [MarshalAs(UnmanagedType.LPStr)] string username,
        [MarshalAs(UnmanagedType.LPStr)] string password);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetCallsign")]
    public static extern void SetCallsign(nint handle, [MarshalAs(UnmanagedType.LPStr)] string callsign);

    /// <summary>
    /// The last two arguments are both altitudes in metres, above mean sea level and above ground
    /// level, and they are passed in that order.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_SetClientPosition")]
    public static extern void SetClientPosition(nint handle, double latitude, double longitude, double altitudeMslMeters,
        double altitudeAglMeters);

    [DllImport("afv_native", EntryPoint = "ATCClient_IsVoiceConnected")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IsVoiceConnected(nint handle);

    [DllImport("afv_native", EntryPoint = "ATCClient_IsAPIConnected")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IsApiConnected(nint handle);

    [DllImport("afv_native", EntryPoint = "ATCClient_Connect")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool Connect(nint handle);

    [DllImport("afv_native", EntryPoint = "ATCClient_Disconnect")]
    public static extern void Disconnect(nint handle);

    /// <summary>
    /// The uint selects an audio API, the same type as the id that AudioApiCallback reports for
    /// each API; GetAudioInputDevices and GetAudioOutputDevices take an API in the same form.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_SetAudioApi")]
    public static extern void SetAudioApi(nint handle, uint api);

    /// <summary>
    /// The delegate is turned into a native function pointer that stays valid only while the
    /// delegate object is reachable. If the library calls it after this call returns, the caller
    /// must keep a reference to the delegate.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_GetAudioApis")]
    public static extern void GetAudioApis(nint handle, AudioApiCallback callback);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetAudioInputDevice")]
    public static extern void SetAudioInputDevice(nint handle, [MarshalAs(UnmanagedType.LPStr)] string inputDevice);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetAudioInputDevices")]
    public static extern void GetAudioInputDevices(nint handle, uint audioApi, AudioInterfaceCallback callback);

    /// <summary>
    /// Returned as a raw pointer rather than a managed string, so the marshaller neither copies nor
    /// frees it; the caller reads it, and FreeString takes a pointer of this kind.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_GetDefaultAudioInputDevice")]
    public static extern nint GetDefaultAudioInputDevice(nint handle, uint audioApi);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetAudioOutputDevice")]
    public static extern void SetAudioOutputDevice(nint handle, [MarshalAs(UnmanagedType.LPStr)] string outputDevice);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetAudioSpeakersOutputDevice")]
    public static extern void SetAudioSpeakersOutputDevice(nint handle, [MarshalAs(UnmanagedType.LPStr)] string outputDevice);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetAudioOutputDevices")]
    public static extern void GetAudioOutputDevices(nint handle, uint audioApi, AudioInterfaceCallback callback);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetDefaultAudioOutputDevice")]
    public static extern nint GetDefaultAudioOutputDevice(nint handle, uint mAudioApi);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetInputPeak")]
    public static extern double GetInputPeak(nint handle);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetInputVu")]
    public static extern double GetInputVu(nint handle);

    /// <summary>
    /// The I1 attribute sends the flag as a single byte, matching a C-style bool parameter.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_SetEnableInputFilters")]
    public static extern void SetEnableInputFilters(nint handle, [MarshalAs(UnmanagedType.I1)] bool enableInputFilters);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetEnableOutputEffects")]
    public static extern void SetEnableOutputEffects(nint handle, [MarshalAs(UnmanagedType.I1)] bool enableEffects);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetEnableInputFilters")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetEnableInputFilters(
        nint handle);

    [DllImport("afv_native", EntryPoint = "ATCClient_StartAudio")]
    public static extern void StartAudio(nint handle);

    [DllImport("afv_native", EntryPoint = "ATCClient_StopAudio")]
    public static extern void StopAudio(nint handle);

    [DllImport("afv_native", EntryPoint = "ATCClient_IsAudioRunning")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IsAudioRunning(nint handle);

    /// <summary>
    /// Transmit, receive, cross-couple, cross-couple-across and headset state are each set per
    /// frequency, and each frequency is identified by its uint value.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_SetTx")]
    public static extern void SetTx(nint handle, uint freq, [MarshalAs(UnmanagedType.I1)] bool active);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetRx")]
    public static extern void SetRx(nint handle, uint freq, [MarshalAs(UnmanagedType.I1)] bool active);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetXc")]
    public static extern void SetXc(nint handle, uint freq, [MarshalAs(UnmanagedType.I1)] bool active);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetCrossCoupleAcross")]
    public static extern void SetCrossCoupleAcross(nint handle, uint freq, [MarshalAs(UnmanagedType.I1)] bool active);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetOnHeadset")]
    public static extern void SetOnHeadset(nint handle, uint freq, [MarshalAs(UnmanagedType.I1)] bool active);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetTxActive")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetTxActive(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetRxActive")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetRxActive(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetOnHeadset")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetOnHeadset(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetTxState")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetTxState(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetRxState")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetRxState(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetXcState")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetXcState(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetCrossCoupleAcrossState")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetCrossCoupleAcrossState(nint handle, uint freq);

    /// <summary>
    /// The array reaches native code as a bare pointer to its first element, so count is the only
    /// length the library sees and should equal transceivers.Length.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_SetTransceivers")]
    public static extern void SetTransceivers(nint handle, uint freq, int count, StationTransceiver[] transceivers);

    [DllImport("afv_native", EntryPoint = "ATCClient_UseTransceiversFromStation")]
    public static extern void UseTransceiversFromStation(nint handle, [MarshalAs(UnmanagedType.LPStr)] string station,
        uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_FetchTransceiverInfo")]
    public static extern void FetchTransceiverInfo(nint handle, [MarshalAs(UnmanagedType.LPStr)] string station);

    [DllImport("afv_native", EntryPoint = "ATCClient_FetchStationVccs")]
    public static extern void FetchStationVccs(nint handle, [MarshalAs(UnmanagedType.LPStr)] string station);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetStation")]
    public static extern void GetStation(nint handle, [MarshalAs(UnmanagedType.LPStr)] string station);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetTransceiverCountForStation")]
    public static extern int GetTransceiverCountForStation(nint handle,
        [MarshalAs(UnmanagedType.LPStr)] string station);

    [DllImport("afv_native", EntryPoint = "ATCClient_GetTransceiverCountForFrequency")]
    public static extern int GetTransceiverCountForFrequency(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetPtt")]
    public static extern void SetPtt(nint handle, [MarshalAs(UnmanagedType.I1)] bool pttState);

    /// <summary>
    /// Like the default-device calls, this returns an unmarshalled pointer rather than a string.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_LastTransmitOnFreq")]
    public static extern nint LastTransmitOnFreq(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetRadioGainAll")]
    public static extern void SetRadioGainAll(nint handle, float gain);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetRadioGain")]
    public static extern void SetRadioGain(nint handle, uint freq, float gain);

    /// <summary>
    /// The enum is passed as its integer value, so the values pinned in PlaybackChannel are what
    /// native code receives.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_SetPlaybackChannelAll")]
    public static extern void SetPlaybackChannelAll(nint handle, PlaybackChannel channel);

    [DllImport("afv_native", EntryPoint = "ATCClient_SetPlaybackChannel")]
    public static extern void SetPlaybackChannel(nint handle, uint freq, PlaybackChannel channel);

    /// <summary>
    /// Returns a plain int rather than the enum; compare it with the PlaybackChannel values 0, 1
    /// and 2.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_GetPlaybackChannel")]
    public static extern int GetPlaybackChannel(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_AddFrequency")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool AddFrequency(nint handle, uint freq,
        [MarshalAs(UnmanagedType.LPStr)] string stationName);

    [DllImport("afv_native", EntryPoint = "ATCClient_RemoveFrequency")]
    public static extern void RemoveFrequency(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_IsFrequencyActive")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool IsFrequencyActive(nint handle, uint freq);

    [DllImport("afv_native", EntryPoint = "ATCClient_Reset")]
    public static extern void Reset(nint handle);

    /// <summary>
    /// Takes the client handle together with a native string pointer, the same nint form that the
    /// string-returning calls yield.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_FreeString")]
    public static extern void FreeString(nint handle, nint str);

    /// <summary>
    /// HardwareType has no explicit values, so native code receives each member's position counted
    /// from zero.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_SetHardware")]
    public static extern void SetHardware(nint handle, HardwareType hardwareType);

    /// <summary>
    /// If the native side keeps this event delegate after the call returns, the caller must keep it
    /// reachable for as long as events can arrive.
    /// </summary>
    [DllImport("afv_native", EntryPoint = "ATCClient_RaiseClientEvent")]
    public static extern void RaiseClientEvent(nint handle, EventCallback callback);

    /// <summary>
    /// The name arrives as a raw pointer, so it must be read inside the callback, since nothing
    /// here shows how long it stays valid.
    /// </summary>
    public delegate void AudioApiCallback(uint id, nint str);

    /// <summary>
    /// The id and the name both arrive as raw pointers, and the default flag arrives as a single
    /// byte.
    /// </summary>
    public delegate void AudioInterfaceCallback(nint id, nint name, [MarshalAs(UnmanagedType.I1)] bool isDefault);

    /// <summary>
    /// The type arrives as the integer value of ClientEventType; data1 and data2 are untyped
    /// pointers that the handler interprets according to the type.
    /// </summary>
    public delegate void EventCallback(ClientEventType type, nint data1, nint data2);

    /// <summary>
    /// A C# struct uses sequential layout by default, so the order and types of these fields form
    /// the native struct the library reads.
    /// </summary>
    public struct StationTransceiver
    {
        /// <summary>
        /// Each string field is marshalled as a pointer to a null-terminated single-byte string
        /// inside the native copy of the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)] public string Id;
        [MarshalAs(UnmanagedType.LPStr)] public string Name;

        public double LatDeg;
        public double LonDeg;

        public double HeightMslM;
        public double HeightAglM;
    }
}
