using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Data.Authorization;

/// <summary>
/// Describes a user's basic information at a facility and their role at that facility
/// </summary>
public class UserRole
{
	/// <summary>
	/// The ID
	/// </summary>
	public string? Id { get; set; }

	/// <summary>
	/// The user ID
	/// </summary>
	public string? UserId { get; set; }

	/// <summary>
	/// The user's first name
	/// </summary>
	public string? FirstName { get; set; }

	/// <summary>
	/// The user's last name
	/// </summary>
	public string? LastName { get; set; }

	/// <summary>
	/// The user's designation as an administrator of NAS Pro
	/// </summary>
	public bool IsAdmin { get; set; }

	/// <summary>
	/// The user's role or title at the facility
	/// </summary>
	public ArtccRole? Role { get; set; }

	/// <summary>
	/// The facility that the user makes this role assignment for
	/// </summary>
	public string? ArtccId { get; set; }

	/// <summary>
	/// When this assignment was added at
	/// </summary>
	public DateTime AddedAt { get; set; }

	/// <summary>
	/// Who added this assignment to the user
	/// </summary>
	public string? AddedBy { get; set; }

	/// <summary>
	/// When the role access expires
	/// </summary>
	public DateTime? AccessExpiresAt { get; set; }
}
