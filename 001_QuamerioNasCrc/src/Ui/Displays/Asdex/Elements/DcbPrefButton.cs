/*
 * Draws a preference button as a number line with an optional name line beneath it, both centered
 * in the button. The number is PrefNumber plus PrefNumberOffset, formatted by Function. One color
 * serves both lines: hover first, then highlight when PrefIsActive, then the plain text color.
 * Equality adds PrefNumber to the base comparison.
 */
using Quamerio.Nas.Render.Engine.Renderable.Text;
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class DcbPrefButton : DcbButton
{
    private readonly bool mCenterSingleLine;

    public DcbPrefButton(
        DcbFunction function,
        List<string> lines,
        AsdexDisplayContext displayContext,
        AsdexWindow window)
        : base(function, lines, displayContext, window) { }

    private string OperatingInitials => mDisplayContext.Settings.OperatingInitials;

    public int PrefNumber { get; set; }

    public int PrefNumberOffset { get; set; }

    /// <summary>
    /// For example, PrefNumber 3 with offset 10 gives 13.
    /// </summary>
    public int ActualPrefNumber => PrefNumber + PrefNumberOffset;

    public string? PrefName { get; set; }

    public bool PrefIsActive { get; set; }

    public override bool Equals(DcbButton? other)
    {
        if (other is DcbPrefButton pb)
        {
            // Only the raw PrefNumber is compared, so buttons that differ only in offset can still
            // be equal.
            return PrefNumber == pb.PrefNumber && base.Equals(other);
        }

        return base.Equals(other);
    }

    protected override void RenderText(double z, int fontSize, int brightness)
    {
        // Other functions show the bare number, TempDataPreset pads it to two digits ("07"), and
        // Pref puts the operating initials before the padded number.
        var prefString = $"{ActualPrefNumber}";
        if (Function == DcbFunction.TempDataPreset)
        {
            prefString = $"{ActualPrefNumber:D2}";
        }
        else if (Function == DcbFunction.Pref)
        {
            prefString = $"{OperatingInitials}{ActualPrefNumber:D2}";
        }

        var prefSize = Engine.MeasureText(prefString, FontType.Asdex, fontSize);
        var sizes = new List<Size> { prefSize };
        var rendersSize = prefSize.Height;
        // When the name line is kept, a missing name is measured and drawn as a space, so the
        // block still keeps its two-line height.
        if (!mCenterSingleLine || PrefName != null)
        {
            var nameSize = Engine.MeasureText(PrefName ?? " ", FontType.Asdex, fontSize);
            sizes.Add(nameSize);
            rendersSize += LINE_SPACING + nameSize.Height;
        }

        // PrefIsActive, not IsActive, picks the highlight, and hover overrides both.
        var finalColor = PrefIsActive ? sColorDcbHighlight : PrimaryTextColor;
        var color = RenderUtils.ApplyColorBrightness(
            IsHovering ? sColorDcbTextHover : finalColor,
            brightness);
        // yOff centers the one-line or two-line block, and the name line sits one gap below the
        // number.
        var yOff = (Bounds.Height - rendersSize) / 2;
        var textPos = new Point(
            Bounds.X + (Bounds.Width - sizes[0].Width) / 2,
            Bounds.Y + yOff);
        Engine.RenderText(prefString, color, textPos, z, FontType.Asdex, fontSize);

        if (!mCenterSingleLine || PrefName != null)
        {
            textPos = new Point(
                Bounds.X + (Bounds.Width - sizes[1].Width) / 2,
                Bounds.Y + yOff + sizes[0].Height + LINE_SPACING);
            Engine.RenderText(PrefName ?? " ", color, textPos, z, FontType.Asdex, fontSize);
        }
    }
}
