/*
 * P/Invoke bindings into the native "audioplayer" library: createPlayer returns a uint handle that
 * every other call takes as index.
 */
using System.Runtime.InteropServices;

namespace Quamerio.Nas.Crc.Ui.Sounds;

public class SoundPlayerNative
{
    [DllImport("audioplayer", EntryPoint = "createPlayer")]
    public static extern uint createPlayer([MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport("audioplayer", EntryPoint = "play")]
    public static extern void play(uint index);

    [DllImport("audioplayer", EntryPoint = "stop")]
    public static extern void stop(uint index);

    [DllImport("audioplayer", EntryPoint = "loop")]
    public static extern void loop(uint index);

    [DllImport("audioplayer", EntryPoint = "setVolume")]
    public static extern void setVolume(uint index, float volume);

    [DllImport("audioplayer", EntryPoint = "setCallback")]
    public static extern void setCallback(uint index, DoneCallback cb);

    /// <summary>
    /// Keep a managed reference to any delegate passed to setCallback, or the garbage collector may
    /// reclaim it while native code still holds it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void DoneCallback();
}
