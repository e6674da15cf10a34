using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
///     Represents ERAM sector configuration settings for a given sector.
/// </summary>
/// <remarks>These settings control aircraft symbol rendering and CRR color
/// preferences. The record is immutable and designed for serialization.</remarks>
/// <param name="VelocityVectorLength">The length of the velocity vector, in minutes of travel.</param>
/// <param name="CrrColor">The color used to display CRR groups.</param>
[MessagePackObject]
public record EramSectorConfigurationDto(
    [property: Key(0)] int VelocityVectorLength,
    [property: Key(1)] CrrColor CrrColor) : IEntity
{
    /// <summary>
    /// Creates default settings for ERAM sector configuration, including velocity vector length and CRR color.
    /// </summary>
    public static EramSectorConfigurationDto CreateDefault()
    {
        // Zero minutes of travel projects the aircraft no distance ahead, so the velocity vector
        // has zero length. Each call builds a new record rather than sharing one instance.
        return new EramSectorConfigurationDto(
            VelocityVectorLength: 0,
            CrrColor: CrrColor.Olive);
    }
};
