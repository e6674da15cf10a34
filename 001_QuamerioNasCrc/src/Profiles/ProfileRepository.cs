using Newtonsoft.Json;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Utils;
using Environment = System.Environment;

namespace Quamerio.Nas.Crc.Profiles;

/// <summary>
/// Responsible for reading/writing client profiles from/to the profiles folder
/// </summary>
public class ProfileRepository : IProfileRepository
{
	private readonly IArtccRepository mArtccRepository;
	private readonly IPrefSetRepository mPrefSetRepository;

	public ProfileRepository(IArtccRepository artccRepository, IPrefSetRepository prefSetRepository)
	{
		mArtccRepository = artccRepository;
		mPrefSetRepository = prefSetRepository;
		// Creating the folder here lets LoadAll call Directory.GetFiles without failing on first
		// run.
		EnsureProfilesFolderExists();
	}

	/// <summary>
	/// Creates the profiles folder in the user appdata folder if it doesn't exist already. 
	/// </summary>
	private static void EnsureProfilesFolderExists()
	{
		if (Directory.Exists(PathProvider.ProfilesFolderPath))
			return;

		Log.Information("Creating Profiles folder {ProfilesFolderPath}", PathProvider.ProfilesFolderPath);
		Directory.CreateDirectory(PathProvider.ProfilesFolderPath);
	}

	/// <summary>
	/// Persists a Profile instance to the profiles folder
	/// </summary>
	public void Save(Profile profile)
	{
		// Clean up any transient displays that shouldn't be saved
		RemoveTransientDisplays(profile);

		var path = PathProvider.GetProfilePath(profile.Id);
		Log.Information("Saving Profile {ProfileName} to {Path}", profile.Name, path);
		// Overwrites any file with the same ID. HasUnsavedChanges is cleared only after the write
		// succeeds.
		File.WriteAllText(path, JsonConvert.SerializeObject(profile));
		profile.HasUnsavedChanges = false;
	}

	/// <summary>
	/// Mutates the profile passed to Save, so transient displays are gone from the in-memory object
	/// too, not only from the file.
	/// </summary>
	private static void RemoveTransientDisplays(Profile profile)
	{
		foreach (var displayWindowSetting in profile.DisplayWindowSettings)
		{
			// Displays are removed first so windows they leave empty are dropped by the next step.
			displayWindowSetting.DisplaySettings.RemoveAll(ds => ds.IsTransient);
		}

		// Remove empty display windows
		profile.DisplayWindowSettings.RemoveAll(dws => dws.DisplaySettings.Count == 0);
	}

	/// <summary>
	/// Renames a Profile
	/// </summary>
	/// <param name="profileId">The ID of the profile to rename</param>
	/// <param name="newName">The new name for the profile</param>
	public async Task Rename(string profileId, string newName)
	{
		// Reloads from disk and changes one field, so edits held only in another in-memory
		// instance are not included. A missing or unreadable file throws here, while the two
		// methods below log the failure and continue.
		var profile = await Load(PathProvider.GetProfilePath(profileId));
		profile.Name = newName;
		Save(profile);
	}

	/// <summary>
	/// Persists the last used timestamp to the given profile
	/// </summary>
	/// <param name="profileId">The ID of the profile</param>
	public async Task SaveLastUsedAt(string profileId)
	{
		try
		{
			// update last used
			var profile = await Load(PathProvider.GetProfilePath(profileId));
			profile.LastUsedAt = DateTime.UtcNow;
			Save(profile);
		}
		catch (Exception e)
		{
			Log.Warning(e, "Failed to save profile last used timestamp");
		}
	}

	public async Task SaveSessionParameters(string profileId, string environmentName, string positionId,
		PositionRole role, NetworkRating rating)
	{
		try
		{
			// update last used
			var profile = await Load(PathProvider.GetProfilePath(profileId));
			profile.LastUsedEnvironment = environmentName;
			profile.LastUsedPositionId = positionId;
			profile.Role = role;
			profile.NetworkRating = rating;
			Save(profile);
		}
		catch (Exception e)
		{
			Log.Warning(e, "Failed to save session parameters");
		}
	}

	/// <summary>
	/// Loads all profiles located in the profiles folder
	/// </summary>
	public async Task<List<Profile>> LoadAll()
	{
		// Only .json files directly in the profiles folder are read.
		var files = Directory.GetFiles(PathProvider.ProfilesFolderPath, "*.json");
		var profiles = new List<Profile>(files.Length);
		foreach (var path in files)
		{
			try
			{
				var profile = await Load(path);
				
				// An upgraded profile is written back at once, even if it is then skipped for
				// missing ARTCC data.
				EnsureLatestVersion(profile, out var wasUpdated);
				if (wasUpdated)
					Save(profile);

				// Skip loading a profile if we don't have the given ARTCC data installed
				if (!mArtccRepository.IsInstalled(profile.ArtccId))
				{
					Log.Error("Skipping profile {Id} due to missing ARTCC data for {ARTCC}", profile.Id, profile.ArtccId);
					continue;
				}
				
				profiles.Add(profile);
			}
			catch (Exception e)
			{
				// A file that fails to read, parse or upgrade is logged and left out, so one bad
				// file does not stop the others loading.
				Log.Error(e, "Failed to deserialize profile from path: {Path}", path);
			}
		}

		return profiles.OrderBy(x => x.Name).ToList();
	}

	private static async Task<Profile> Load(string path)
	{
		var json = await File.ReadAllTextAsync(path);
		var settings = new JsonSerializerSettings();
		// A JSON document of just null deserializes to null; throwing keeps callers from ever
		// receiving a null profile.
		return JsonConvert.DeserializeObject<Profile>(json, settings)
		       ?? throw new JsonSerializationException("Result is null.");
	}

	/// <summary>
	/// Copies a given profile by deep copying and giving it a new ID and name.
	/// </summary>
	/// <param name="profile">The profile to copy</param>
	/// <returns>The new profile</returns>
	public async Task<Profile> Copy(Profile profile)
	{
		// Names are compared only against profiles LoadAll returns, so profiles skipped for
		// missing ARTCC data are not considered.
		var existingProfiles = await LoadAll();
		var newName = CreateCopyName(profile.Name, existingProfiles.Select(p => p.Name).ToArray());

		// Deep copy
		var newProfile = JsonConvert.DeserializeObject<Profile>(JsonConvert.SerializeObject(profile))
		                 ?? throw new JsonSerializationException("Result is null.");

		// Set new ID and name
		newProfile.Id = Guid.NewGuid().ToString();
		newProfile.Name = newName;
		Log.Information("Copying profile {ProfileName} to {NewProfileName}", profile.Name, newProfile.Name);
		
		Save(newProfile);
		
		return newProfile;
	}

	/// <summary>
	/// For name "A" with "A - Copy" and "A - Copy (2)" taken, the result is "A - Copy (3)". The
	/// first copy has no number and numbering starts at 2.
	/// </summary>
	private static string CreateCopyName(string name, string[] existingNames)
	{
		var newName = name + " - Copy";
		var index = 2;
		while (Array.Exists(existingNames, n => n == newName))
		{
			newName = $"{name} - Copy ({index})";
			index++;
		}

		return newName;
	}

	/// <summary>
	/// Deletes a profile 
	/// </summary>
	/// <param name="profile">The profile to delete</param>
	public void Delete(Profile profile)
	{
		var path = PathProvider.GetProfilePath(profile.Id);
		Log.Information("Deleting profile {ProfileName} from {Path}", profile.Name, path);
		File.Delete(path);
	}

	/// <summary>
	/// Imports and persists to profiles folder a profile located at the given path. 
	/// </summary>
	/// <param name="path">The path of the profile to import</param>
	/// <returns>The imported profile</returns>
	public async Task<Profile> Import(string path)
	{
		var profile = await Load(path);

		// Checked before the new ID is assigned and anything is saved, so a rejected import writes
		// nothing.
		if (!mArtccRepository.IsInstalled(profile.ArtccId))
			throw new ApplicationException(profile.ArtccId + " ARTCC data must be installed before importing this profile.");

		Log.Information("Importing Profile {ProfileName}", profile.Name);

		// Change its ID to prevent collisions
		profile.Id = Guid.NewGuid().ToString();

		// Upgrade to the latest version
		EnsureLatestVersion(profile, out _);

		// The ID is always fresh, so importing the same file twice gives two separate profiles.
		Save(profile);
		return profile;
	}

	/// <summary>
	/// Exports a given profile to the given path while stripping any reference to user-specific data.
	/// </summary>
	public void Export(Profile profile, string path)
	{
		// Make a copy
		var exportedProfile = profile.CloneJson()!;

		// Remove profile user data
		exportedProfile.LastUsedAt = null;
		// Only the clone is cleared; the profile passed in keeps its user data.
		exportedProfile.LastUsedEnvironment = null;
		exportedProfile.LastUsedPositionId = null;
		exportedProfile.NetworkRating = NetworkRating.Observer;
		exportedProfile.Role = PositionRole.Observer;
		exportedProfile.ControllerInfo = "";

		File.WriteAllText(path, JsonConvert.SerializeObject(exportedProfile));
	}

	/// <summary>
	/// Updates a Profile to the latest version using an iterative approach
	/// </summary>
	/// <param name="profile">The profile to update</param>
	/// <param name="wasUpdated">Indicates whether the profile was updated or not</param>
	private void EnsureLatestVersion(Profile profile, out bool wasUpdated)
	{
		wasUpdated = false;

		// Each case must raise Version, or this loop never ends. A new upgrade step needs a case
		// and a higher bound.
		while (profile.Version < 1)
		{
			switch (profile.Version)
			{
				case 0:
					Update0To1(profile);
					wasUpdated = true;
					break;
			}
		}

		foreach (var displayWindow in profile.DisplayWindowSettings)
		{
			foreach (var displaySetting in displayWindow.DisplaySettings.OfType<StarsDisplaySettings>())
			{
				// STARS preference sets are checked on every load using the profile's ARTCC and
				// the display's facility. Any change marks the profile updated so LoadAll saves
				// it.
				mPrefSetRepository.EnsureLatestVersion(displaySetting.CurrentPrefSet,
					out var prefSetWasUpdated, profile.ArtccId, displaySetting.FacilityId);

				if (prefSetWasUpdated)
					wasUpdated = true;
			}
		}
	}

	/// <summary>
	/// Updates a target profile from version 0 to 1. Changes are made directly to the object. 
	/// </summary>
	/// <param name="profile">The target profile</param>
	private static void Update0To1(Profile profile)
	{
		Log.Information("Updating profile {Name} to version 1", profile.Name);
		
		// Incrementing the version last is essential for the update logic to operate correctly
		profile.Version = 1;
	}
}
