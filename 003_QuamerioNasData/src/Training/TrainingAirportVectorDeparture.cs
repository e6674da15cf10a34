/*
 * Vector departure for a SID and runway with a heading; the DME source and distance are optional.
 */
namespace Quamerio.Nas.Data.Training;

public class TrainingAirportVectorDeparture
{
    public string Id { get; set; }
    public string Sid { get; set; }
    public string Runway { get; set; }
    public double Heading { get; set; }
    public string DmeSource { get; set; }
    public double? DmeDistance { get; set; }
}
