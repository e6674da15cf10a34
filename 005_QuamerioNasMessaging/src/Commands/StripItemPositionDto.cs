using MessagePack;

namespace Quamerio.Nas.Messaging.Commands
{
    /// <summary>
    /// Represents strip item position data transfer object.
    /// </summary>
	[MessagePackObject]
    public record StripItemPositionDto(
        [property: Key(0)] string FacilityId,
        [property: Key(1)] string BayId,
        [property: Key(2)] int Rack,
        [property: Key(3)] int Index);
}
