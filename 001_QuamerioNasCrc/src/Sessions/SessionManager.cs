using Avalonia.Controls.ApplicationLifetimes;
using AvaloniaExtensions;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Profiles;

namespace Quamerio.Nas.Crc.Sessions;

public class SessionManager : ISessionManager
{
	private ClientSession mCurrentSession;
	private ProfileListDialog mProfileListDialog;

	private readonly IProfileListDialogFactory mProfileListDialogFactory;
	private readonly IClientSessionFactory mSessionFactory;
	private readonly IGlobalDialogService mDialogService;
	private readonly IProfileRepository mProfileRepository;

	public SessionManager(IProfileListDialogFactory profileListDialogFactory, IClientSessionFactory sessionFactory,
		IGlobalDialogService dialogService, IProfileRepository profileRepository)
	{
		mProfileListDialogFactory = profileListDialogFactory;
		mSessionFactory = sessionFactory;
		mDialogService = dialogService;
		mProfileRepository = profileRepository;
	}

	/// <summary>
	/// Throws instead of returning null, so callers that may run without a session should check
	/// IsSessionStarted first.
	/// </summary>
	public ClientSession CurrentSession => mCurrentSession
	                                       ?? throw new InvalidSessionStateException("mCurrentSession is null.");

	public bool IsSessionStarted => mCurrentSession != null;

	/// <summary>
	/// Displays the profile list dialog.
	/// </summary>
	public void Run()
	{
		ShowProfileListDialog();
	}

	/// <summary>
	/// Starts the session with the given profile ID. If not found/specified, profile list dialog is shown instead.
	/// </summary>
	/// <param name="profileId">The ID of the profile to start with</param>
	public async Task Run(string profileId)
	{
		// LoadAll leaves out profiles whose ARTCC data is not installed, so such an ID also falls
		// back to the profile list.
		var profile = (await mProfileRepository.LoadAll()).Find(p => p.Id == profileId);
		if (profile != null)
			await StartSession(profile);
		else
			ShowProfileListDialog();
	}

	/// <summary>
	/// Triggered when another instance of CRC is started requesting to switch profiles. 
	/// </summary>
	/// <param name="profileId">The ID of the profile to start with</param>
	public async Task RunViaIpc(string profileId)
	{
		var profile = (await mProfileRepository.LoadAll()).Find(p => p.Id == profileId);
		if (profile == null)
			return;

		// A connected session keeps running and the request is dropped. A session that is not
		// connected is ended and disposed before the new one replaces it.
		if (mCurrentSession != null)
		{
			// Already connected, ignore
			if (mCurrentSession.IsConnected)
				return;

			await mCurrentSession.End();
			mCurrentSession.Dispose();
		}

		await StartSession(profile);
	}

	public async Task StartSession(Profile profile)
	{
		// Close the profile list dialog
		if (mProfileListDialog != null)
		{
			// Unsubscribe before closing, or ProfileListDialog_Closed would shut the application
			// down as the session starts.
			mProfileListDialog.Closed -= ProfileListDialog_Closed;
			mProfileListDialog.Close();
			mProfileListDialog = null;
		}

		// Create the session
		try
		{
			mCurrentSession = mSessionFactory.CreateClientSession(profile);
			await mCurrentSession.Start();
			// Safe to use the throwing getter here, since the field was just assigned.
			Avalonia.Application.Current?.MainWindow(CurrentSession.PrimaryDisplayWindow);
		}
		catch (Exception e)
		{
			// Dispose the partly started session and clear the field so IsSessionStarted reads
			// false. Reopening the profile list gives the user a window to try again from.
			mCurrentSession?.Dispose();
			mCurrentSession = null;

			// Show an error dialog
			Log.Error(e, "Error starting client session");
			ShowProfileListDialog();
			mDialogService.ShowMessage("Error",
				"Error starting client session. Please refer to the log file for details.\r\n\r\n" + e.Message, true);
		}
	}
	
	public async Task RequestEndSession()
	{
		// If a session isn't started, just close CRC
		if (mCurrentSession == null)
		{
			if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
				desktop.Shutdown();
		}
		else
			await mCurrentSession.RequestEnd();
	}

	public async Task EndSession(bool switchProfile)
	{
		// Precondition: a session must be running, otherwise this throws ArgumentNullException.
		ArgumentNullException.ThrowIfNull(mCurrentSession, nameof(mCurrentSession));

		await mCurrentSession.End();
		mCurrentSession.Dispose();
		mCurrentSession = null;

		if (switchProfile)
			ShowProfileListDialog();
		else
		{
			if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
				desktop.Shutdown();
		}
	}
	
	/// <summary>
	/// Returns null when there is no session, no primary position, or the position has no ERAM
	/// configuration.
	/// </summary>
	public SectorSpec GetEramSector()
	{
		if (!IsSessionStarted)
			return null;
		if (!CurrentSession.IsPrimaryPositionSet)
			return null;
		if (CurrentSession.PrimaryPosition.EramConfiguration == null)
			return null;

		return new SectorSpec(CurrentSession.PrimaryFacility.Id, null, CurrentSession.PrimaryPosition.EramConfiguration.SectorId);
	}

	private void ShowProfileListDialog()
	{
		// A new dialog is created on every call, replacing the field.
		mProfileListDialog = mProfileListDialogFactory.CreateProfileListDialog();
		mProfileListDialog.Closed += ProfileListDialog_Closed;
		Avalonia.Application.Current?.MainWindow(mProfileListDialog);
		mProfileListDialog.Show();
	}

	private void ProfileListDialog_Closed(object sender, EventArgs e)
	{
		// Close the app if user closes the window
		Avalonia.Application.Current?.Shutdown();
	}
}
