namespace Quamerio.Nas.Data.Training;

/// <summary>
/// The level of difficulty of a scenario
/// </summary>
public enum Difficulty
{
	/// <summary>
	/// Ordered easiest to hardest; numeric values follow this declaration order.
	/// </summary>
	Easy,
	Medium,
	Hard
}
