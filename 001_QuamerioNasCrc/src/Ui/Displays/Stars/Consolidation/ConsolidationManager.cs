/*
 * Tracks STARS TCP consolidation items for the display's radar facility and turns them into the
 * display context's consolidation state and a printable summary. The constructor registers on the
 * event bus for the display's event scope. Sign-in subscribes to the facility's consolidation
 * topic, a position change cancels, clears the context's consolidated TCPs and subscribes again,
 * and sign-out cancels and clears. Each received item is stored by TCP, and an item for our own
 * TCP also rewrites the context's consolidated and condensed lists, using the same CondenseTcps
 * helper that ConsolidationDisplay uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tcps;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Consolidation;

public class ConsolidationManager : IConsolidationManager
{
    private bool mIsDisposed;
    private EntitySubscription mSubscription;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly ITcpRepository mTcpRepository;
    /// <summary>
    /// Holds the latest item per TCP and is used to tell whether a TCP is basically consolidated
    /// and to list owners for the display.
    /// </summary>
    private readonly Dictionary<Tcp, StarsConsolidationItemDto> mConsolidations = new();

    public ConsolidationManager(StarsDisplayContext displayContext, IEntitySubscriptionManager entitySubscriptionManager, ITcpRepository tcpRepository)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mTcpRepository = tcpRepository;
        EventBus.Register(this, mDisplayContext.EventScope);
        Log.Information("Creating Consolidation Manager for {0}", mDisplayContext.OurTcp);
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
        mDisplayContext.ConsolidatedTcps.Clear();
    }

    public async void HandleEvent(StarsPositionChanged a)
    {
        if (mSubscription is not null)
        {
            await mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }
        mDisplayContext.ConsolidatedTcps.Clear();
        await Subscribe();
    }

    private async Task Subscribe()
    {
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<StarsConsolidationItemDto>(
            Topic.StarsConsolidation(mDisplayContext.RadarFacility.Id),
            ReceiveConsolidationItems);
    }

    // consolidations in STARS are usually printed as the minimum number of entries such that there isn't a '*' before every single value
    private List<Tcp> CondenseTcps(List<Tcp> tcps, Tcp thisTcp, List<Tcp> defaultConsolidation, bool separateBasic)
    {
        var condensedTcpList = new List<Tcp>();

        // Removes thisTcp from the caller's default list in place, so the owner is never counted
        // in a subset group.
        defaultConsolidation.Remove(thisTcp);

        var subsetLists = new Dictionary<int, List<Tcp>>();

        // we check if any basic consolidations exist first
        foreach (var tcp in defaultConsolidation)
        {
            // With separateBasic set, default TCPs known to be basically consolidated stay out of
            // the groups, so they are not folded into a broad entry and are listed one by one
            // instead.
            if (!separateBasic || !mConsolidations.TryGetValue(tcp, out var item) || !item.BasicConsolidation)
            { // we only want to show basic consolidations separated by a * when printing consolidation
                if (subsetLists.TryGetValue(tcp.Subset, out var list))
                {
                    list.Add(tcp);
                }
                else
                {
                    subsetLists[tcp.Subset] = new List<Tcp>(1){tcp};
                }
            }
        }


        foreach (var subset in subsetLists.Keys)
        {
            // The group comes from the default consolidation but the count comes from tcps; e.g.
            // tcps 1A,1B,2C with default 1A,1B gives subset 1 a group of two matching the two
            // subset-1 entries in tcps, so one broad entry replaces them, and 2C, whose subset has
            // no group, is added by the next loop.
            if (subsetLists[subset].Count == tcps.Count(t => t.Subset == subset))
            { // if we are printing an entire subset, then we can print that entire subset broadly (*0)
                var broadTcp = new Tcp(subset, "*", null!, null);
                condensedTcpList.Add(broadTcp);
            }
            else
            { // print each item individually
                condensedTcpList.AddRange(tcps.Where(t => t.Subset == subset)!);
            }
        }

        foreach (var tcp in tcps)
        { // we add whatever other items are not in the subsets we are combining, as we show the * already
            if (!subsetLists.ContainsKey(tcp.Subset))
            {
                condensedTcpList.Add(tcp);
            }
        }

        // Sorting by Tcp's own ordering keeps the result independent of dictionary iteration
        // order.
        condensedTcpList.Sort();

        return condensedTcpList;

    }
    private void ReceiveConsolidationItems(StarsConsolidationItemDto item)
    {
        mConsolidations[item.Tcp] = item;
        // Only the item for our own TCP changes the display context; items for other TCPs are just
        // stored.
        if (item.Tcp == mDisplayContext.OurTcp)
        {
            mDisplayContext.BasicallyConsolidated = item.BasicConsolidation;
            mDisplayContext.ConsolidatedToOurself = item.Owner is null;

            // A null owner means we own our consolidation, so the condensed list and the children
            // plus ourselves are published; otherwise both lists are emptied.
            if (item.Owner is null)
            {
                mDisplayContext.CondensedConsolidatedTcps = CondenseTcps(item.Children, item.Tcp,
                    item.DefaultConsolidation, false);
                // ToList copies the children, so adding our own TCP below leaves the item's list
                // untouched.
                mDisplayContext.ConsolidatedTcps = item.Children.ToList();
                // Add ourselves to the ConsolidatedTcps
                mDisplayContext.ConsolidatedTcps.Add(mDisplayContext.OurTcp);
            }
            else
            {
                mDisplayContext.CondensedConsolidatedTcps = [];
                mDisplayContext.ConsolidatedTcps = [];
            }

            Log.Information("Consolidation Dto: {0}", item);
            Log.Information("Consolidation Result: {0} Basically Consolidated: {1}", mDisplayContext.ConsolidatedTcps, mDisplayContext.BasicallyConsolidated);
            Log.Information("Dto Children: {0}", item.Children);
        }
    }
    public IReadOnlyCollection<StarsConsolidationItemDto> AllConsolidations()
    {
        // Returns the dictionary's live value collection, not a snapshot.
        return mConsolidations.Values;
    }

    private bool isBasicConsolidation(Tcp tcp)
    {
        if (tcp.Id is null)
        {
            // this means that we are printing an entire subset, so we must check all items in a subset, which we perform by passing a tcp with no id
            return false;
        }
        // A TCP with no stored item counts as not basic.
        return mConsolidations.TryGetValue(tcp, out var dto) && dto.BasicConsolidation;
    }

    public string ConsolidationDisplay(string configName)
    {
        var output = $"{configName} ";
        // Only owners that have at least one child and no owner of their own are printed, sorted
        // by TCP.
        var handoffItemDtos = AllConsolidations().Where(item => item.Children.Count > 0 && item.Owner is null).ToList();
        handoffItemDtos.Sort((x, y) => x.Tcp.CompareTo(y.Tcp));

        handoffItemDtos.ForEach(item =>
        {
            // separateBasic is true here, so basic TCPs stay as individual entries and receive the
            // '*' prefix below.
            var condensedTcpList = CondenseTcps(item.Children, item.Tcp, item.DefaultConsolidation, true);
            output += $"{item.Tcp}:";
            var itemStrings = new List<string>();
            condensedTcpList.ForEach(condensedItem =>
            {
                if (isBasicConsolidation(condensedItem))
                {
                    itemStrings.Add($"*{condensedItem}");
                }
                else
                {
                    itemStrings.Add($"{condensedItem}");
                }
            });
            // Each owner prints as "TCP:" followed by comma-joined entries and a space, so the
            // result starts with the config name and a space and ends with a space.
            output += string.Join(",", itemStrings);
            output += " ";
        });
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
