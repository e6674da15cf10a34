namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// One of the STARS lists in NAS Pro
/// </summary>
public class StarsList
{
	/// <summary>
	/// The list of its identifier
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The title of the list
	/// </summary>
	public string? Title { get; set; }

	/// <summary>
	/// How to show the title of the list
	/// </summary>
	public StarsListDisplayCondition ShowTitle { get; set; }

	/// <summary>
	/// The number of entries this list supports
	/// </summary>
	public int NumberOfEntries { get; set; }

	/// <summary>
	/// Whether the list can contain persistent flight plans that are not shown to the controller
	/// </summary>
	public bool PersistentEntries { get; set; }

	/// <summary>
	/// Whether this list supports "More..." indication
	/// </summary>
	public bool ShowMore { get; set; }

	/// <summary>
	/// The coordination channel
	/// </summary>
	public StarsCoordinationChannel? CoordinationChannel { get; set; } = null!;

	/// <summary>
	/// Whether to show the line numbers in the list
	/// </summary>
	public bool ShowLineNumbers { get; set; }

	/// <summary>
	/// The field to sort the list on
	/// </summary>
	public StarsListSortbyField SortField { get; set; }

	/// <summary>
	/// Whether this list is sorted in ascending order on the primary field
	/// </summary>
	public bool SortIsAscending { get; set; }

	/// <summary>
	/// The fallback field to sort the list on
	/// </summary>
	public StarsListSortbyField? SecondarySortField { get; set; }

	/// <summary>
	/// Whether this list is sorted in ascending order on the secondary field
	/// </summary>
	public bool? SecondarySortIsAscending { get; set; }
}
