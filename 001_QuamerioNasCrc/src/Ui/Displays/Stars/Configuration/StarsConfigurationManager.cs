/*
 * Keeps the configuration plan id reported for each terminal sector of the display's radar
 * facility and formats it for the display. The constructor registers on the event bus for the
 * display's event scope. Sign-in subscribes to the facility's configuration topic, a position
 * change cancels any current subscription and subscribes again, and sign-out cancels it. Each
 * received item writes into one shared dictionary, which both public query methods read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tcps;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Configuration;

public class StarsConfigurationManager : IStarsConfigurationManager
{
    private bool mIsDisposed;
    private EntitySubscription mSubscription;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly StarsDisplayContext mDisplayContext;
    /// <summary>
    /// Maps terminal sector to configuration plan id; a later item for the same sector replaces the
    /// earlier one.
    /// </summary>
    private readonly Dictionary<string, string> mConfigurations = new();

    public StarsConfigurationManager(StarsDisplayContext displayContext, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplaySignedIn a)
    {
        await Subscribe();
    }

    public async void HandleEvent(DisplaySignedOut a)
    {
        if (mSubscription is not null)
        {
            await mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }
    }

    /// <summary>
    /// Subscribe reads the radar facility id each time it runs, so the old subscription is
    /// cancelled before a new one is made for the current position.
    /// </summary>
    public async void HandleEvent(StarsPositionChanged a)
    {
        if (mSubscription is not null)
        {
            await mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }
        await Subscribe();
    }

    private async Task Subscribe()
    {
        Log.Information("Subscribing to Configuration Events for {0}", mDisplayContext.RadarFacility.Id);
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<StarsConfigurationItemDto>(
            Topic.StarsConfiguration(mDisplayContext.RadarFacility.Id),
            ReceiveConfigurationItems);
    }

    private void ReceiveConfigurationItems(StarsConfigurationItemDto item)
    {
        mConfigurations[item.TerminalSector] = item.ConfigurationPlanId;
        Log.Information("Configuration Item Received: {dto} at {termSector}", item.ConfigurationPlanId, item.TerminalSector);
    }

    /// <summary>
    /// Falls back to "CFG" for a null sector, a sector with no entry, or an entry whose plan id is
    /// null.
    /// </summary>
    public string ConfigurationForTerminalSector(string terminalSector)
    {
        if (terminalSector == null)
        {
            return "CFG";
        }
        return mConfigurations.GetValueOrDefault(terminalSector) ?? "CFG";
    }

    /// <summary>
    /// Builds "sector:plan" pairs in sorted sector order, separated by single spaces; e.g. entries
    /// B→P2 and A→P1 give "A:P1 B:P2", and no entries give an empty string.
    /// </summary>
    public string ConfigurationDisplay()
    {
        var output = "";
        foreach (var terminalSector in mConfigurations.Keys.ToImmutableSortedSet())
        {
            if (output != "")
            {
                output += " " + terminalSector + ":" + ConfigurationForTerminalSector(terminalSector);
            }
            else
            {
                output += terminalSector + ":" + ConfigurationForTerminalSector(terminalSector);
            }
        }
        return output;
    }

    /// <summary>
    /// Only the first call does anything, and it unregisters from the event bus only when disposing
    /// is set.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
