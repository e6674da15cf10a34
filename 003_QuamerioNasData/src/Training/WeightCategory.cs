namespace Quamerio.Nas.Data.Training;

/// <summary>
/// A weight category of aircraft
/// </summary>
public enum WeightCategory
{
	/// <summary>
	/// Less than 15,500 pounds
	/// </summary>
	Small,

	/// <summary>
	/// 15,500 pounds or more, but less than 41,000 pounds
	/// </summary>
	SmallPlus,

	/// <summary>
	/// 41,000 pounds or more, but less than 255,000 pounds
	/// </summary>
	Large,

	/// <summary>
	/// 255,000 pounds or more
	/// </summary>
	Heavy
}
