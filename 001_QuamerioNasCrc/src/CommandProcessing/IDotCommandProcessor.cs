/*
 * Processes a command string asynchronously; the result callback and the originating position ID
 * are optional.
 */
using System;
using System.Threading.Tasks;

namespace Quamerio.Nas.Crc.CommandProcessing;

public interface IDotCommandProcessor
{
    Task Process(string command, Func<string, Task> resultHandler = null, string fromPositionId = null);
}
