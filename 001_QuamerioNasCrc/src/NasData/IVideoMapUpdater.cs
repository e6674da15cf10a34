namespace Quamerio.Nas.Crc.NasData;

using System;
using System.Threading;
using System.Threading.Tasks;
using Quamerio.Nas.Data.Facilities;

/// <summary>Provides the ability to update the local cached Video Maps.</summary>
public interface IVideoMapUpdater
{
    /// <summary>
    /// The overload without a token cannot be cancelled once started.
    /// </summary>
    public Task Update(Artcc artcc, Action<string> statusAction, CancellationToken cancellationToken);
    public Task Update(Artcc artcc, Action<string> statusAction);
}
