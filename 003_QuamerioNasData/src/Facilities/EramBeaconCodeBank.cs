namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Start and End bound one code series. Banks that share a Subset value are grouped for conflict
/// checks.
/// </summary>
public class EramBeaconCodeBank
{
    public string? Id { get; set; }

    /// <summary>
    /// [Field B] Category of the code bank
    /// </summary>
    public BeaconCodeBankCategory Category { get; set; }

    /// <summary>
    /// [Field C] Priority of the code bank
    /// </summary>
    public BeaconCodeBankPriority Priority { get; set; }

    /// <summary>
    /// [Field D] Subset id used for conflictions
    /// </summary>
    public int Subset { get; set; }

    /// <summary>
    /// [Field E] The start of the beacon code series
    /// </summary>
    public int Start { get; set; }

    /// <summary>
    /// [Field F] The end of the beacon code series
    /// </summary>
    public int End { get; set; }
}
