/*
 * Holds tracks looked up by aircraft id; Add takes an EramTrackDto, while reads return Track.
 */
using System.Collections.Generic;
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;

public interface ITrackRepository
{
    IEnumerable<Track> GetAll();

    Track Get(string aircraftId);

    void Add(EramTrackDto track);

    void Delete(string aircraftId);

    void Clear();
}
