/*
 * Looks up open positions and a facility's FindAccId value, and checks a sector's primary status;
 * lookups have nullable results.
 */
namespace Quamerio.Nas.Crc.OpenPositions;

using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

public interface IOpenPositionRepository
{
    public OpenPositionDto? FindOneByHandoffString(string handoffString);
    public OpenPositionDto? FindOneByCallsign(string callsign);
    public string? FindAccId(string facilityId);
    public bool IsActiveAsPrimary(SectorSpec sector);
}
