/*
 * Builds the STARS system status area text each frame from the current preference set, the display
 * context and the METAR repository, and draws it at the anchored SSA location. Initialize starts
 * METAR monitoring for the SSA airports so the altimeter and wind lookups have data. Render adds
 * one line per visible field to a TextBlock. Nothing is drawn when list brightness is zero or
 * below, or when no line was added. A field counts as visible when the set shows all SSA fields or
 * that field is switched on.
 */
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// The system status area: time and altimeters, range and PTL length, altitude filters, quick
/// look and beacon code selections, and the GI text lines, each shown when its field is visible.
/// </summary>
public class DisplayElementSsa : IDisplayElement
{
    private const int LINE_SPACING = 8;

    /// <summary>
    /// The negated list depth constant gives this text's z coordinate.
    /// </summary>
    private readonly double mZCoord = -StarsDisplay.Z_DEPTH_LISTS;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly IMetarRepository mMetarRepository;
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    public DisplayElementSsa(StarsDisplayContext displayContext, IMetarRepository metarRepository)
    {
        mDisplayContext = displayContext;
        mMetarRepository = metarRepository;
    }

    public Task Initialize() =>
        mMetarRepository.MonitorMetars(mDisplayContext.SsaAirports.Select(a => a.IcaoId).ToList());

    public void Render()
    {
        // At zero or negative brightness nothing is drawn and no METAR lookups happen.
        if (CurrentPrefSet.BrightnessLst <= 0)
        {
            return;
        }

        var color = RenderUtils.ApplyColorBrightness(StarsDisplay.ColorListText, CurrentPrefSet.BrightnessLst);
        var block = new TextBlock(LINE_SPACING);

        if (IsVisible(SsaFields.Time))
        {
            // With no primary airport the altimeter is empty, and TrimEnd removes the trailing
            // space the format leaves.
            string altimeter = mDisplayContext.PrimaryAirportIcaoId is null
                ? ""
                : mMetarRepository.GetAltimeter(mDisplayContext.PrimaryAirportIcaoId, false);
            // UTC time as HHmm/ss, so 14:05:09 becomes "1405/09".
            block.AddLine($"{DateTime.UtcNow:HHmm/ss} {mDisplayContext.AtisCode} {altimeter}".TrimEnd(), color);
        }

        if (IsVisible(SsaFields.AirportInfo))
        {
            foreach (var airport in mDisplayContext.SsaAirports)
            {
                // The leading space is added only when winds are shown, so the line has no
                // trailing gap otherwise.
                string winds = mDisplayContext.Settings.DisplayWindsInSsa ? " " + mMetarRepository.GetWinds(airport.IcaoId) : "";
                block.AddLine($"{airport.FaaId} {mMetarRepository.GetAltimeter(airport.IcaoId, false)}{winds}".TrimEnd(), color);
            }
        }

        // Either field being visible shows the one shared line. Range has no decimals and PTL up
        // to one, so 1.5 gives "1.5" and 2.0 gives "2".
        if (IsVisible(SsaFields.Range) || IsVisible(SsaFields.PtlLength))
        {
            block.AddLine($"{CurrentPrefSet.Range:0} {CurrentPrefSet.PtlLength:0.#}", color);
        }

        if (IsVisible(SsaFields.AltitudeFilters))
        {
            var u = CurrentPrefSet.AltitudeFilterUnassociated;
            var a = CurrentPrefSet.AltitudeFilterAssociated;
            // Each altitude is padded to three digits, so 50 becomes "050".
            block.AddLine($"{u.Low:000} {u.High:000} {a.Low:000} {a.High:000}", color);
        }

        // The quick look line appears only when something is quick-looked.
        if (IsVisible(SsaFields.QuickLook) && (CurrentPrefSet.QuickLookAll || CurrentPrefSet.QuickLookedTcps.Count > 0))
        {
            string tcps = CurrentPrefSet.QuickLookAll ? "ALL" : string.Join(" ", CurrentPrefSet.QuickLookedTcps);
            block.AddLine($"QL: {tcps}", color);
        }

        if (IsVisible(SsaFields.BeaconCodes) && CurrentPrefSet.SelectedBeaconCodes.Count > 0)
        {
            block.AddLine($"BC: {string.Join(" ", CurrentPrefSet.SelectedBeaconCodes)}", color);
        }

        // GI line i is tied to flag bit 1 << i: index 0 uses 1 and index 2 uses 4. Empty lines are
        // skipped.
        for (int i = 0; i < mDisplayContext.GiTextLines.Length; i++)
        {
            if (!string.IsNullOrEmpty(mDisplayContext.GiTextLines[i]) && CurrentPrefSet.IsGiTextLineVisible((GiTextLines)(1 << i)))
            {
                block.AddLine(mDisplayContext.GiTextLines[i], color);
            }
        }

        if (block.Fragments.Count == 0)
        {
            return;
        }

        // The text is measured first so the anchor helper can place the block by its size.
        var size = mDisplayContext.Engine.MeasureText(block, FontType.Stars, CurrentPrefSet.CharSizeLists);
        var location = AnchoredDisplayElementHelper.GetRenderLocation(CurrentPrefSet.SsaLocation, size, mDisplayContext);
        mDisplayContext.Engine.RenderText(block, location, mZCoord, FontType.Stars, CurrentPrefSet.CharSizeLists);
    }

    private bool IsVisible(SsaFields field) => CurrentPrefSet.AllSsaFieldsVisible || CurrentPrefSet.IsSsaFieldVisible(field);
}
