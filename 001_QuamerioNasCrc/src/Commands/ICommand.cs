namespace Quamerio.Nas.Crc.Commands;

/// <summary>
/// A command sent through the command bus to its handler. The IRequire* markers name the session
/// state the handler middleware checks before the handler runs.
/// </summary>
public interface ICommand
{
}

public interface IRequireConnected;

public interface IRequireServerSessionStarted;

public interface IRequireActiveServerSession;

public interface IRequireNonObserverServerSession;

public interface IRequireSupervisorPrivileges;
