using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// A STARS pointout of a track to the recipient TCP.
/// </summary>
[MessagePackObject]
public record StarsPointout([property: Key(0)] Tcp Recipient, [property: Key(1)] StarsPointoutStatus Status)
{
    [IgnoreMember]
    public bool IsPending => Status == StarsPointoutStatus.Pending;

    [IgnoreMember]
    public bool IsAccepted => Status == StarsPointoutStatus.Accepted;

    [IgnoreMember]
    public bool IsRejected => Status == StarsPointoutStatus.Rejected;
}
