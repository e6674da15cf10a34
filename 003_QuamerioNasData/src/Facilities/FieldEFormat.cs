namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Indicates how to display the 5th field in the FDB
/// </summary>
public enum FieldEFormat
{
	/// <summary>
	/// Displays the full STARS ID from handoff here (by default)
	/// </summary>
	FullStarsIdOnly,

	/// <summary>
	/// Displays the one-letter code and the subset here (special code band indicators)
	/// </summary>
	OneLetterAndSubset,
	
	/// <summary>
	/// Displays two letters in the top line of this cell for special or military code indication
	/// </summary>
	TwoLetters,

	/// <summary>
	/// Displays two letters, plus the IFR subset after them, if present. For special code indication. 
	/// </summary>
	TwoLettersAndSubset,

	/// <summary>
	/// Display one letter and the STARS Handoff ID (special code indication just "S")
	/// </summary>
	OneLetterAndStarsIdOnly
}
