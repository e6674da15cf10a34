namespace Quamerio.Nas.Messaging.Commands;

/// <summary>
/// The kind of ERAM position a message or session comes from. Sent by position.
/// </summary>
public enum EramPositionType
{
    Other
}
