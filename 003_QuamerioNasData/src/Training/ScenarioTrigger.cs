/*
 * A scenario command with optional timing or fix-and-distance condition; every condition field is
 * nullable.
 */
namespace Quamerio.Nas.Data.Training;

public class ScenarioTrigger
{
    public string Id { get; set; }
    public string Command { get; set; }
    public int? TimeOffset { get; set; }
    public string Fix { get; set; }
    public double? Distance { get; set; }
    public bool? GreaterThan { get; set; }
}
