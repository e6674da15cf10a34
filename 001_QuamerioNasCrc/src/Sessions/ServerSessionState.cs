/*
 * Three server session states, declared as None, Started, Active.
 */
namespace Quamerio.Nas.Crc.Sessions;

public enum ServerSessionState
{
    None,
    Started,
    Active,
}
