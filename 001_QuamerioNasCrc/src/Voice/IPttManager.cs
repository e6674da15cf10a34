/*
 * Callbacks for PTT setting changes and assignment start and stop, keyed by index.
 */
namespace Quamerio.Nas.Crc.Voice;

public interface IPttManager
{
    void HandlePttSettingsChanged(int index);

    void HandlePttAssignmentStarted(int index);

    void HandlePttAssignmentStopped();
}
