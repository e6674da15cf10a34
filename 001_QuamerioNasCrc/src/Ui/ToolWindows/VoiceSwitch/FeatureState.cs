/*
 * Three states, Off, On and Active; Off is the default.
 */
namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

public enum FeatureState
{
    Off,
    On,
    Active,
}
