/*
 * Shows one line with our TCP and the sign-in time as HHmm, only while the list is visible and a
 * sign-in time is known.
 */
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

public class SystemListSignOn : SystemList, IDisplayElement
{
    public SystemListSignOn(StarsDisplayContext displayContext) : base(displayContext)
    {
    }

    public void Render()
    {
        if (!CurrentPrefSet.VisibleLists.IsSet(SystemListTypes.SignOn)) {
            return;
        }

        if (!mDisplayContext.IsSignedIn || mDisplayContext.SignedInAt is null) {
            return;
        }

        mLines.Clear();

        mLines.Add($"{mDisplayContext.OurTcp} {mDisplayContext.SignedInAt!.Value:HHmm}");
        mBrightness = CurrentPrefSet.BrightnessLst;

        Render(CurrentPrefSet.SignOnListLocation);
    }
}
