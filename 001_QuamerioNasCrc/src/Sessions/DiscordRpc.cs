/*
 * Mirrors the user's current controlling position into Discord Rich Presence. The constructor
 * connects the client and registers for session events. Each handler checks one shared gate and
 * then either publishes the primary position's radio name, frequency and display artwork, or
 * clears the presence. Deactivating the server session clears the presence without checking the
 * gate, and Dispose unregisters from events before releasing the client.
 */
using System;
using DiscordRPC;
using DiscordRPC.Logging;
using DiscordRPC.Message;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Formatting;
using Quamerio.Nas.Render.Engine;
using LogLevel = DiscordRPC.Logging.LogLevel;

namespace Quamerio.Nas.Crc.Sessions;

public class DiscordRpc : IDisposable
{
    private readonly DiscordRpcClient mDiscordRpcClient;
    private readonly GeneralSettings mGeneralSettings;
    private readonly ISessionManager mSessionManager;

    private bool mIsDisposed;

    public DiscordRpc(ISessionManager sessionManager, GeneralSettings generalSettings)
    {
        mSessionManager = sessionManager;
        mGeneralSettings = generalSettings;

        // Create a new discord connection
        mDiscordRpcClient = new DiscordRpcClient("YOUR_DISCORD_APP_ID")
        {
            Logger = new ConsoleLogger { Level = LogLevel.Warning }
        };

        // Once the connection is ready, the presence is shown if the gate already passes, so a
        // session that was live before Discord connected still appears.
        mDiscordRpcClient.OnReady += (object _, ReadyMessage e) =>
        {
            Serilog.Log.Information("Discord user {0} is ready", e.User.Username);

            if (ShouldShowDiscordPresence())
            {
                ShowConnectedPresence();
            }
        };
        mDiscordRpcClient.OnError += (_, e) => { Serilog.Log.Error("Discord RPC error: {0}", e.Message); };
        var success = mDiscordRpcClient.Initialize();

        // A failed initialize is only logged; construction continues and the instance still
        // registers for events.
        if (!success)
        {
            Serilog.Log.Error("Failed to initialize Discord RPC");
        }

        // register for various events so we can update the presence
        EventBus.Register(this);
    }

    public void HandleEvent(ServerSessionActivated a)
    {
        if (ShouldShowDiscordPresence())
        {
            ShowConnectedPresence();
        }
    }

    public void HandleEvent(ServerSessionDeactivated a)
    {
        try
        {
            mDiscordRpcClient.ClearPresence();
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "Failed to clear Discord presence");
        }
    }

    public void HandleEvent(ActivePositionChanged evt)
    {
        // Details and frequency come from PrimaryPosition, so only a change to the primary
        // position alters the presence.
        if (evt.IsPrimary)
        {
            if (ShouldShowDiscordPresence())
            {
                ShowConnectedPresence();
            }
        }
    }

    /// <summary>
    /// When the gate passes, the presence is republished; otherwise it is cleared, so disabling the
    /// integration removes a presence that is already shown.
    /// </summary>
    public void HandleIntegrationSettingChanged()
    {
        if (ShouldShowDiscordPresence())
        {
            ShowConnectedPresence();
        }
        else
        {
            mDiscordRpcClient.ClearPresence();
        }
    }

    private bool ShouldShowDiscordPresence()
    {
        // IsSessionStarted comes first so that short-circuiting skips CurrentSession when no
        // session exists. The presence also requires a non-observer session, an active server
        // session, the "Live" environment and the integration setting.
        return
            mSessionManager.IsSessionStarted &&
            !mSessionManager.CurrentSession.IsObserver &&
            mSessionManager.CurrentSession.IsServerSessionActive &&
            mSessionManager.CurrentSession.Profile.LastUsedEnvironment == "Live" &&
            mGeneralSettings.EnableDiscordIntegration;
    }

    private void ShowConnectedPresence()
    {
        try
        {
            mDiscordRpcClient.SetPresence(new RichPresence
            {
                Details = $"Controlling {mSessionManager.CurrentSession.PrimaryPosition.RadioName}",
                State = $"{FrequencyFormatter.Format(mSessionManager.CurrentSession.PrimaryPosition.Frequency)} MHz"
            });

            // Any display type not matched falls back to the "stars" image, while Asdex and
            // SaabSaid share the "asdex" image.
            var asset = mSessionManager.CurrentSession.PrimaryDisplayType switch
            {
                DisplayType.Eram => "eram",
                DisplayType.Asdex or DisplayType.SaabSaid => "asdex",
                DisplayType.TowerCab => "tower-cab",
                _ => "stars"
            };
            mDiscordRpcClient.UpdateLargeAsset(asset);


            mDiscordRpcClient.UpdateSmallAsset("logo");
            // Resets the start time to now, so each re-show, such as after a primary position
            // change, restarts the elapsed timer.
            mDiscordRpcClient.UpdateStartTime();
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "Failed to set Discord presence");
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        // Makes repeated Dispose calls do nothing.
        if (mIsDisposed)
        {
            return;
        }

        // ReSharper disable once InvertIf
        if (disposing)
        {
            // Unregistering first keeps event handlers from reaching the client after it has been
            // disposed.
            EventBus.Unregister(this);
            mDiscordRpcClient.Dispose();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        // call the protected virtual for cleanup
        Dispose(true);
        // don't finalize (because we are already cleaning up!)
        GC.SuppressFinalize(this);
    }
}
