using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Settings;

namespace Quamerio.Nas.Crc.Voice;

/// <summary>
/// Keys the transmitter while a push-to-talk key is held in any of the program's windows. Input is
/// ignored while a PTT binding is being assigned. The voice manager is created on the first press.
/// </summary>
public class PttManager : IPttManager
{
    private readonly GeneralSettings mGeneralSettings;
    private readonly Lazy<IVoiceManager> mVoiceManager;
    private readonly bool[] mPressed = new bool[2];
    private bool mAssigning;
    private static KeyboardCallback? sKeyboardCallback;

    /// <summary>
    /// Reports a key of an attached VCS keyboard; no keyboard is attached here, so it is only held.
    /// </summary>
    public delegate void KeyboardCallback(int device, uint key, bool pressed);

    public static void setKeyboardCallback(KeyboardCallback callback) => sKeyboardCallback = callback;

    public PttManager(GeneralSettings generalSettings, Lazy<IVoiceManager> voiceManager)
    {
        mGeneralSettings = generalSettings;
        mVoiceManager = voiceManager;

        InputElement.KeyDownEvent.AddClassHandler<TopLevel>((_, e) => HandleKey(e.PhysicalKey, true),
            RoutingStrategies.Tunnel, true);
        InputElement.KeyUpEvent.AddClassHandler<TopLevel>((_, e) => HandleKey(e.PhysicalKey, false),
            RoutingStrategies.Tunnel, true);
    }

    public void HandlePttSettingsChanged(int index)
    {
        Release(index);
    }

    public void HandlePttAssignmentStarted(int index)
    {
        mAssigning = true;
        Release(0);
        Release(1);
    }

    public void HandlePttAssignmentStopped()
    {
        mAssigning = false;
    }

    private void HandleKey(PhysicalKey key, bool down)
    {
        if (mAssigning)
        {
            return;
        }

        PttConfiguration[] configurations = [mGeneralSettings.Ptt0Configuration, mGeneralSettings.Ptt1Configuration];
        for (var index = 0; index < configurations.Length; index++)
        {
            var configuration = configurations[index];
            if (configuration.DeviceType != PttDeviceType.Keyboard || configuration.KeyCode != (int)key || mPressed[index] == down)
            {
                continue;
            }

            mPressed[index] = down;
            mVoiceManager.Value.SetPtt(mPressed[0] || mPressed[1]);
        }
    }

    private void Release(int index)
    {
        if (!mPressed[index])
        {
            return;
        }

        mPressed[index] = false;
        mVoiceManager.Value.SetPtt(mPressed[0] || mPressed[1]);
    }
}
