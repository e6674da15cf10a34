namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of transition fix to use for route adoptions
/// </summary>
public enum TransitionFixType
{
	/// <summary>
	/// Explicit - use the exact 'FIX' field to section the target route and the calculated route for the adaptation
	/// </summary>
	Explicit,

	/// <summary>
	/// Implicit - Look for the segment in the calculated route, and replace from where it begins
	/// until the end of the calculated route with the target route
	/// </summary>
	Implicit,

	/// <summary>
	/// Append - Locate the explicit fix in the target route and append the segment of the target that follows it.
	/// </summary>
	Append,

	/// <summary>
	/// Prepend - undo the portion of the calculated route that is before the specified fix
	/// </summary>
	Prepend
}
