/*
 * Renders a preference-slot button: a number line formatted by function and, optionally, a name
 * line beneath it, both in one color. The number shown is PrefNumber plus PrefNumberOffset. For
 * Pref buttons, the operating initials from the display context's settings come before the number.
 * Equality adds PrefNumber to the base check.
 */
using System.Drawing;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public class DcbPrefButton(
    DcbFunction function,
    List<string> lines,
    SaabSaidDisplayContext displayContext,
    bool centerSingleLine,
    Windows.SaabSaidWindow window) : DcbButton(function, lines, displayContext, window)
{
    /// <summary>
    /// When true and PrefName is null, only the number is drawn and it is centered alone; otherwise
    /// a blank second line is still measured, so the number sits where it would on a named button.
    /// </summary>
    private readonly bool mCenterSingleLine = centerSingleLine;

    private string? OperatingInitials => mDisplayContext.Settings.OperatingInitials;

    public int PrefNumber { get; set; }

    public int PrefNumberOffset { get; set; }

    /// <summary>
    /// For example, PrefNumber 3 with offset 10 shows 13.
    /// </summary>
    public int ActualPrefNumber => PrefNumber + PrefNumberOffset;

    public string? PrefName { get; set; }

    public bool PrefIsActive { get; set; }

    /// <summary>
    /// Compares PrefNumber, not ActualPrefNumber, so the offset does not affect equality.
    /// </summary>
    public override bool Equals(DcbButton other)
    {
        if (other is DcbPrefButton pref)
        {
            return PrefNumber == pref.PrefNumber && base.Equals(other);
        }

        return base.Equals(other);
    }

    protected override void RenderText(double z, int fontSize, int brightness, Color? colorOverride = null)
    {
        // TempDataPreset pads to two digits, so 5 becomes "05"; Pref puts the initials before the
        // padded number, and null initials add nothing; other functions show the bare number.
        string prefNumber = ActualPrefNumber.ToString();
        if (Function == DcbFunction.TempDataPreset)
        {
            prefNumber = ActualPrefNumber.ToString("D2");
        }
        else if (Function == DcbFunction.Pref)
        {
            prefNumber = $"{OperatingInitials}{ActualPrefNumber:D2}";
        }

        Size prefNumberSize = Engine.MeasureText(prefNumber, FontType.SaabSaid, fontSize);
        List<Size> textSizes = [prefNumberSize];
        int totalTextHeight = prefNumberSize.Height;
        if (!mCenterSingleLine || PrefName is not null)
        {
            Size prefNameSize = Engine.MeasureText(PrefName ?? " ", FontType.SaabSaid, fontSize);
            textSizes.Add(prefNameSize);
            totalTextHeight += LINE_SPACING + prefNameSize.Height;
        }

        // Hover wins over PrefIsActive, unlike the base, where the active highlight wins; IsActive
        // and colorOverride are not used here.
        Color baseColor = PrefIsActive ? DcbButton.sColorDcbHighlight : PrimaryTextColor;
        Color color = RenderUtils.ApplyColorBrightness((IsHovering ? DcbButton.sColorDcbTextHover : baseColor), brightness);
        int vOffset = (Bounds.Height - totalTextHeight) / 2;
        Point point = new(
            Bounds.X + (Bounds.Width - textSizes[0].Width) / 2,
            Bounds.Y + vOffset);
        Engine.RenderText(prefNumber, color, point, z, FontType.SaabSaid, fontSize);

        if (!mCenterSingleLine || PrefName is not null)
        {
            point = new Point(
                Bounds.X + (Bounds.Width - textSizes[1].Width) / 2,
                Bounds.Y + vOffset + textSizes[0].Height + LINE_SPACING);
            Engine.RenderText(PrefName ?? " ", color, point, z, FontType.SaabSaid, fontSize);
        }
    }
}
