namespace Quamerio.Nas.Data.Authorization;

/// <summary>
/// A user's role AND title at the ARTCC
/// </summary>
public enum ArtccRole
{
	/// <summary>
	/// A user with full access to make changes
	/// </summary>
	Administrator,

	/// <summary>
	/// A user with full access to make changes
	/// </summary>
	FacilityEngineer,

	/// <summary>
	/// An instructor who is a training administrator
	/// </summary>
	TrainingAdministrator,
	
	/// <summary>
	/// An instructor who trains traffic but lacks facility engineer or admin access like a TA would have
	/// </summary>
	TrainingStaff
}
