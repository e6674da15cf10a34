namespace Quamerio.Nas.Crc.Ui.Hardware;

/// <summary>
/// The VCS keyboards the keyboard callback reports keys of.
/// </summary>
public enum CustomVCSDevice
{
    CUSTOM_VCS_DEVICE_STARS,
    CUSTOM_VCS_DEVICE_ERAM,
    CUSTOM_VCS_DEVICE_KSD
}
