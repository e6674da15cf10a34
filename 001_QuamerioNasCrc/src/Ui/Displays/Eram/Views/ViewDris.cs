/*
 * Draws a distance reference circle around the track of each full data block whose halo type is
 * not None. Both repositories are read fresh on each Render call.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// Distance reference indicators: a 5 NM halo (standard separation) or 3 NM halo (reduced
/// separation) around each full data block track that has one.
/// </summary>
public class ViewDris : ViewBase
{
    private const double STANDARD_RADIUS_NM = 5;
    private const double REDUCED_RADIUS_NM = 3;

    private readonly IDataBlockRepository mDataBlockRepository;
    private readonly ITrackRepository mTrackRepository;

    public ViewDris(EramDisplayContext displayContext, IStyleManager styleManager, IDataBlockRepository dataBlockRepository, ITrackRepository trackRepository)
        : base(displayContext, styleManager)
    {
        mDataBlockRepository = dataBlockRepository;
        mTrackRepository = trackRepository;
    }

    public override void Render()
    {
        // Only full data blocks with a halo are considered.
        foreach (var fdb in mDataBlockRepository.GetAll().OfType<Fdb>().Where(f => f.HaloType != HaloType.None))
        {
            // A block whose aircraft has no track in the track repository is skipped.
            if (mTrackRepository.Get(fdb.AircraftId) is not { } track)
                continue;

            // Any halo type other than Standard is drawn with the reduced 3 NM radius and style.
            var isStandard = fdb.HaloType == HaloType.Standard;
            var precedence = isStandard ? DisplayPrecedenceManager.DisplayPrecedence.Halos5nm : DisplayPrecedenceManager.DisplayPrecedence.Halos3nm;
            var style = isStandard ? mStyles.StandardSeparationDri : mStyles.ReducedSeparationDri;
            // The radius is in nautical miles. The z index comes from the precedence and the
            // display settings, so 5 NM and 3 NM halos can be layered differently.
            Engine.RenderCircle(track.Location, isStandard ? STANDARD_RADIUS_NM : REDUCED_RADIUS_NM, precedence.GetZIndex(DisplaySettings), style.ForegroundColor);
        }
    }
}
