using Avalonia.Input;

namespace Quamerio.Nas.Crc.Settings;

/// <summary>
/// One push-to-talk binding: a keyboard key (an Avalonia PhysicalKey value) or a joystick button.
/// Records compare by value, so the same key or button read twice is equal.
/// </summary>
public record PttConfiguration(PttDeviceType DeviceType, int KeyCode, string JoystickName, int JoystickButton)
{
    public static PttConfiguration Empty { get; } = new(PttDeviceType.None, 0, "", 0);

    public static PttConfiguration CreateKeyboard(int keyCode) => new(PttDeviceType.Keyboard, keyCode, "", 0);

    public static PttConfiguration CreateJoystick(string joystickName, int button) =>
        new(PttDeviceType.Joystick, 0, joystickName, button);

    public override string ToString()
    {
        return DeviceType switch
        {
            PttDeviceType.Keyboard => ((PhysicalKey)KeyCode).ToString(),
            PttDeviceType.Joystick => $"{JoystickName} button {JoystickButton}",
            _ => "Not set"
        };
    }
}
