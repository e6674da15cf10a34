/*
 * Positional record holding a training airport's id, ARTCC and update time.
 */
namespace Quamerio.Nas.Data.Training;

public record TrainingAirportSummary(string Id, string ArtccId, DateTime LastUpdatedAt);
