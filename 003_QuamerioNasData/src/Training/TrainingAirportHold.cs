/*
 * Hold at a fix; LegLength defaults to 10, LegLengthIsMinutes selects its unit, and RightTurns
 * defaults to true.
 */
namespace Quamerio.Nas.Data.Training;

public class TrainingAirportHold
{
    public string Id { get; set; }
    public string Fix { get; set; }
    public double LegLength { get; set; } = 10;
    public int Course { get; set; }
    public bool LegLengthIsMinutes { get; set; }
    public bool RightTurns { get; set; } = true;
}
