/*
 * Stores Track objects. Get and GetAssociated return a nullable Track, while FindByAircraftId
 * returns a collection, so one aircraft id may match several tracks.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

public interface ITrackRepository
{
    bool Exists(
        string aircraftId);

    Track? Get(
        string id);

    Track? GetAssociated(
        string aircraftId);

    IReadOnlyCollection<Track> GetAll();

    IReadOnlyCollection<Track> FindByAircraftId(
        string aircraftId);

    void Add(
        Track track);
    
    void Delete(string id);

    void Clear();
}
