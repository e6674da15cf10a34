/*
 * Display state of one ground target. It holds values copied from the latest GroundTargetDto plus
 * the screen positions of the target and its data block. The aircraft id is fixed at construction.
 * Update overwrites every other property taken from the dto and leaves the screen location, data
 * block offset and bounding box alone.
 */
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;

public class GroundTarget
{
  public string AircraftId { get; }
  public VoiceType VoiceType { get; set; }
  public string? TypeCode { get; set; }
  public bool IsHeavy { get; set; }
  public GeoPoint Location { get; set; }
  public double TrueHeading { get; set; }
  public double? TrueGroundTrack { get; set; }
  public int? ReportedBeaconCode { get; set; }
  public int? AssignedBeaconCode { get; set; }
  public string? Destination { get; set; }
  public Point ScreenLocation { get; set; }
  public Point DataBlockOffset { get; set; }
  public Rectangle DataBlockBoundingBox { get; set; }

  public GroundTarget(GroundTargetDto dto, LeaderDirection leaderDirection, int leaderLength)
  {
    AircraftId = dto.AircraftId;
    // DataBlockOffset is still (0,0) here, but with both direction and length supplied the helper
    // does not use it.
    DataBlockOffset = DraggableDataBlockHelper.GetDataBlockOffset(DataBlockOffset, leaderDirection, leaderLength);

    Update(dto);
  }

  public void Update(GroundTargetDto dto)
  {
    TypeCode = dto.TypeCode;
    VoiceType = dto.VoiceType;
    IsHeavy = dto.IsHeavy;
    Location = dto.Location;
    TrueHeading = dto.TrueHeading;
    TrueGroundTrack = dto.TrueGroundTrack;
    ReportedBeaconCode = dto.ReportedBeaconCode;
    AssignedBeaconCode = dto.AssignedBeaconCode;
    Destination = dto.Destination;
  }
}
