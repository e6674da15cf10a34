/*
 * Checks how VCS hardware input reaches the displays: button indexes map to ERAM and KSD special
 * keys, and key codes delivered through the static callback PttManager keeps are published on the
 * EventBus as hardware key events. The test class registers its three handlers so it can compare
 * the published events, in order, with what each device's code should produce.
 */
using System.Reflection;
using Metacraft.VcsHardware;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Hardware;
using Quamerio.Nas.Crc.Voice;

namespace Quamerio.Nas.Tests.Voice;

[Collection("App")]
public class VcsKeyboardTests
{
    private readonly List<object> mEvents = [];

    /// <summary>
    /// Each handler records the event as received, so the final assertion checks both which events
    /// were published and their order.
    /// </summary>
    public void HandleEvent(EramHardwareKeyPressed evt) => mEvents.Add(evt);
    public void HandleEvent(KsdHardwareKeyReleased evt) => mEvents.Add(evt);
    public void HandleEvent(StarsHardwareKeyPressed evt) => mEvents.Add(evt);

    [Theory]
    [InlineData(0, EramSpecialKey.Key1, KsdSpecialKey.K1)]
    [InlineData(12, EramSpecialKey.Key13, KsdSpecialKey.VectorDec)]
    [InlineData(13, EramSpecialKey.Key14, KsdSpecialKey.NoOp)]
    [InlineData(109, EramSpecialKey.NoOp, KsdSpecialKey.NoOp)]
    public void ButtonIndex_MapsToTheKeyAfterIt_AndPastTheLastKeyToNoOp(int index, EramSpecialKey eram, KsdSpecialKey ksd)
    {
        Assert.Equal(eram, index.ToEramSpecialKey());
        Assert.Equal(ksd, index.ToKsdSpecialKey());
    }

    [Fact]
    public void Readers_WithNoDevice_ReportNone_AndKeyboardCallbackKeysReachTheDisplays()
    {
        using var stars = new VcsStarsKeyboardReader();
        Assert.False(stars.IsKeyboardPresent);

        using var reader = new VcsKeyboardReader();
        reader.Initialize();
        // The callback is static and private, so it is read by reflection after the reader has
        // been initialized.
        var callback = (PttManager.KeyboardCallback)typeof(PttManager)
            .GetField("sKeyboardCallback", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        EventBus.Register(this);
        try
        {
            Assert.False(reader.IsEramKeyboardPresent);
            // An ERAM code of 0 marks the ERAM keyboard as present but adds no event, and the
            // STARS keyboard stays absent.
            callback((int)CustomVCSDevice.CUSTOM_VCS_DEVICE_ERAM, 0, true);
            Assert.True(reader.IsEramKeyboardPresent);
            Assert.False(reader.IsStarsKeyboardPresent);

            callback((int)CustomVCSDevice.CUSTOM_VCS_DEVICE_ERAM, 42, true);
            callback((int)CustomVCSDevice.CUSTOM_VCS_DEVICE_KSD, 10, false);
            callback((int)CustomVCSDevice.CUSTOM_VCS_DEVICE_STARS, 0x04, true);
            // STARS codes go through the usage map: one without an entry is dropped.
            callback((int)CustomVCSDevice.CUSTOM_VCS_DEVICE_STARS, 0x60, true);
            // ERAM code 42 gives Key42 directly rather than going through the index mapping. KSD
            // 10 released gives RangeInc and STARS 0x04 gives Wx; 0x60 adds nothing.
            Assert.Equal<object>([new EramHardwareKeyPressed(EramSpecialKey.Key42), new KsdHardwareKeyReleased(KsdSpecialKey.RangeInc),
                new StarsHardwareKeyPressed(StarsSpecialKey.Wx)], mEvents);
        }
        finally
        {
            EventBus.Unregister(this);
        }
    }
}
