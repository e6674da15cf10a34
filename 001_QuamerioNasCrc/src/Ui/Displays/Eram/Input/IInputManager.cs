using System.Threading.Tasks;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.ShortTermConflicts;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// Sends keyboard input and scope, target and data block picks to the command line or to direct
/// actions.
/// </summary>
public interface IInputManager
{
    void HandleKeyDown(KeyEventArgs e);

    void HandleKeyPress(TextInputEventArgs e);

    void HandleKeyUp(KeyEventArgs e);

    /// <summary>
    /// Handles when a point is picked on the scope.
    /// </summary>
    /// <param name="location">The point on the scope that was picked.</param>
    /// <param name="enterCommand">
    /// A value indicating whether the command should be executed. This has no effect outside pan-only mode.
    /// </param>
    void HandleScopePicked(GeoPoint location, bool enterCommand);

    /// <summary>
    /// Handles when a target is picked.
    /// </summary>
    void HandleTargetPicked(EramTarget target, bool enterCommand, CRCMouseEventArgs e);

    /// <summary>
    /// Handles when a ground target is picked.
    /// </summary>
    void HandleGroundTargetPicked(GroundTarget target, bool enterCommand);

    /// <summary>
    /// Handles when a Field A is picked.
    /// </summary>
    void HandleFieldAPicked(BaseDataBlock dataBlock, bool isTbe);

    /// <summary>
    /// Handles when the HSF indicator is picked.
    /// </summary>
    void HandleHsfIndicatorPicked(Fdb fdb);

    /// <summary>
    /// Handles when a data block is picked.
    /// </summary>
    void HandleDataBlockPicked(BaseDataBlock dataBlock, bool isTbe);

    /// <summary>
    /// The isTbe flag has the same meaning as on the other data block pick handlers.
    /// </summary>
    void HandleTrackPositionPicked(BaseDataBlock dataBlock, bool isTbe);

    void HandleOnFrequencyIndicatorPicked(Fdb fdb);

    /// <summary>
    /// Removes one aircraft from the named CRR group.
    /// </summary>
    void HandleCrrAircraftDeleted(string aircraftId, string groupLabel);

    void HandleCrrGroupSelected(string groupLabel);

    /// <summary>
    /// Handles when a POINTOUT section is picked. In-progress POINTOUTS are handled separately.
    /// </summary>
    /// <param name="track">The track associated with the POINTOUT</param>
    /// <param name="pointout">The type of POINTOUT that was picked</param>
    /// <param name="sectorId">The sector that the POINTOUT came from, if known.</param>
    void HandlePointoutPicked(Track track, EramPointout pointout, string sectorId);

    /// <summary>
    /// Modifies the velocity vector length for the selected sector.
    /// </summary>
    Task ModifyVelocityVectorLength(bool decrease);

    /// <summary>
    /// Gets the latest MCA text, parses it, and executes the command, if any.
    /// </summary>
    Task ExecuteCommand(string command);
}
