/*
 * Async install by ID with a status-string callback and a cancellation token; uninstall by ID is
 * synchronous.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quamerio.Nas.Crc.NasData;

public interface IArtccInstaller
{
    Task Install(string id, Action<string> statusAction, CancellationToken cancellationToken);
    void Uninstall(string id);
}
