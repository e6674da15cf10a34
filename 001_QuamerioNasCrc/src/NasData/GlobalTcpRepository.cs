/*
 * Keeps STARS TCPs from populated facilities in a thread-safe map keyed by TCP id, for lookup and
 * removal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.NasData;

public class GlobalTcpRepository : IGlobalTcpRepository
{
    private readonly ConcurrentDictionary<string, Tcp> mTcps = new();

    public void Delete(string tcpId)
    {
        // Removing an absent id does nothing.
        mTcps.Remove(tcpId, out _);
    }

    /// <summary>
    /// A missing id throws instead of returning null.
    /// </summary>
    public Tcp Get(string tcpId) =>
        mTcps.TryGetValue(tcpId, out Tcp? tcp)
            ? tcp
            : throw new Exception("TCP not found");

    public void Populate(Facility facility)
    {
        var starsConfiguration = facility.StarsConfiguration;

        if (starsConfiguration is not null)
        {
            foreach (var tcp in starsConfiguration.Tcps)
            {
                // A repeated id is overwritten, so the last facility populated wins.
                mTcps[tcp.Id] = tcp;
            }
        }
    }
}
