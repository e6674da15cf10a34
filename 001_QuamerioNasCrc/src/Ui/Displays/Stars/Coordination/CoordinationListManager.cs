/*
 * Keeps one CoordinationList for each configured STARS list that has a coordination channel,
 * rebuilds its items whenever the repository reports a change, and draws the lists. Initialize
 * runs at construction and on each position change; it recreates the lists from the facility
 * configuration, which discards their items until the next update event. An update snapshots the
 * old items, rebuilds them from the repository's DTO, numbers the lines, enriches each item from
 * flight-plan and aircraft data, and may play the release sound on the sending side. A 500 ms
 * timer flips a shared blink flag that is passed to every Render until Dispose stops it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Timers;
using Ninject.Infrastructure.Language;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tcps;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Entities;
using SoundEvent = Quamerio.Nas.Crc.Ui.Sounds.SoundEvent;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

public class CoordinationListManager : ICoordinationListManager
{
    /// <summary>
    /// Milliseconds between blink-phase flips, so one full on/off cycle takes one second.
    /// </summary>
    private const int TIME_SHARE_INTERVAL = 500;
    private bool mIsBlinkOff;
    private bool mIsDisposed;
    
    /// <summary>
    /// No SynchronizingObject is set, so Elapsed runs on a thread-pool thread while Render reads
    /// the flag.
    /// </summary>
    private readonly System.Timers.Timer mShareTimer = new() { Interval = TIME_SHARE_INTERVAL };
    
    private readonly StarsDisplayContext mDisplayContext;
    private readonly ICoordinationListRepository mCoordinationListRepository;
    private readonly ICoordinationListFactory mCoordinationListFactory;
    private readonly ILineNumberRepository mLineNumberRepository;
    private readonly IFlightPlanRepository mFlightPlanRepository;
    private readonly IAircraftCwtRepository mAircraftCwtRepository;
    private readonly IAircraftSpecRepository mAircraftSpecRepository;
    private readonly ISoundManager mSoundManager;
    private readonly ITcpRepository mTcpRepository;
    
    /// <summary>
    /// Keyed by the STARS list id, which is also the id each CoordinationList receives and the id
    /// carried by update events.
    /// </summary>
    private readonly Dictionary<string, CoordinationList> mCoordinationLists = new();
    private StarsConfiguration StarsConfiguration => mDisplayContext.RadarFacility.StarsConfiguration;
    public int NumberofLists => mCoordinationLists.Count;
    private Tcp OurTcp => mDisplayContext.OurTcp;
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    public CoordinationListManager(StarsDisplayContext displayContext, ICoordinationListFactory coordinationListFactory,
        ICoordinationListRepository coordinationListRepository, ILineNumberRepository lineNumberRepository,
        IFlightPlanRepository flightPlanRepository, IAircraftCwtRepository aircraftCwtRepository,
        IAircraftSpecRepository aircraftSpecRepository, ISoundManager soundManager,
        ITcpRepository tcpRepository)
    {
        mDisplayContext = displayContext;
        mCoordinationListFactory = coordinationListFactory;
        mCoordinationListRepository = coordinationListRepository;
        mLineNumberRepository = lineNumberRepository;
        mFlightPlanRepository = flightPlanRepository;
        mAircraftCwtRepository = aircraftCwtRepository;
        mAircraftSpecRepository = aircraftSpecRepository;
        mTcpRepository = tcpRepository;
        mSoundManager = soundManager;
            
        EventBus.Register(this, mDisplayContext.EventScope);
        mShareTimer.Elapsed += ShareTimer_Tick;
        mShareTimer.Start();
        Initialize();
    }
    
    public void HandleEvent(StarsPositionChanged a) => Initialize();

    public void HandleEvent(StarsCoordinationListUpdated evt)
    {
        // The repository returns null once the list is gone, for example after sign-out empties
        // it. The existing items are still cleared below, so the list then shows empty.
        var list = mCoordinationListRepository.List(evt.ListId);
        // Updates for ids that Initialize did not build, that is lists without a coordination
        // channel, are ignored.
        if (!mCoordinationLists.TryGetValue(evt.ListId, out var coordinationList))
        {
            return;
        }

        // The snapshot keeps each old item's aircraft and status so the sender branch can tell
        // whether a status is new. It must be taken before Clear empties the same list.
        var oldItems = new List<CoordinationListItem>();
        coordinationList.Items.Map(item =>
        {
            oldItems.Add(new CoordinationListItem(new StarsCoordinationListItemDto( item.Id,item.AircraftId, 
                item.Status, item.Message, item.ExpireTime, item.OriginTcp, item.EntryFix, false), item.LineNumber));
        });
        
        coordinationList.Items.Clear();
        
        if (list == null)
            return;
        
        var ourTcps = mDisplayContext.ConsolidatedTcps;
        
        // Auto-acknowledge is recomputed on each update. It is true when any receiver of this list
        // that is one of our consolidated TCPs has it set, and false otherwise, including when
        // none match.
        if (coordinationList.Relevance == CoordinationListRelevance.Receiver)
        {
            var receivers = list.Receivers.Where(r => ourTcps.Contains(r.Tcp)).ToList();
            coordinationList.AutoAcknowledge = false;
            foreach (var receiver in receivers)
            {
                if (receiver.AutoAcknowledge)
                {
                    coordinationList.AutoAcknowledge = true;
                    break;
                }
            }
        }
        
        // On the sending side, line numbers follow the DTO's item order: the first item is 1, the
        // second is 2, and so on. The counter still advances past items that are skipped because
        // the list has no relevance.
        var lineNumber = 1;

        foreach (var item in list.Items)
        {
            if (coordinationList.Relevance.IsSender())
            {
                var newItem = new CoordinationListItem(item, lineNumber);
                PopulateItem(newItem);
                
                // The release sound plays for a Released item, or for an Acknowledged one that was
                // not an automatic release, and only when the aircraft was absent from the
                // snapshot or its status changed. Example: an aircraft that was Acknowledged and
                // is still Acknowledged stays silent, while the same aircraft turning Released
                // plays the sound, provided the audible departure release alarm preference is
                // true.
                if ((newItem.Status == StarsCoordinationStatus.Acknowledged && !item.WasAutomaticRelease) ||
                    newItem.Status == StarsCoordinationStatus.Released)
                {
                    var oldItem = oldItems.FirstOrDefault(i => i.AircraftId == newItem.AircraftId);
                    if (oldItem == null ||
                        oldItem != null && oldItem.Status != newItem.Status)
                    {
                        if (CurrentPrefSet.AudibleDepartureReleaseAlarm == true)
                        {
                            mSoundManager.Play(SoundEvent.Release);
                        }
                    }
                }
               
                
               
                coordinationList.Items.Add(newItem);
            }
            else if (coordinationList.Relevance == CoordinationListRelevance.Receiver)
            {
                // Receivers take the aircraft's number from the line number repository, or -1 when
                // it has none. The increment below is overwritten on the next item.
                lineNumber = mLineNumberRepository.GetNumber(item.AircraftId) ?? -1;
                var newItem = new CoordinationListItem(item, lineNumber);
                PopulateItem(newItem);
                coordinationList.Items.Add(newItem);
            }

            lineNumber++;
        }
    }

    public void HandleEvent(SelectedPrefSetChanged evt)
    {
        // Reapplies each saved location and size in the newly selected preference set to the list
        // with the matching id. The setters skip ids that have no list.
        foreach (var configId in CurrentPrefSet.ListConfigurations.Keys)
        {
            var config = CurrentPrefSet.ListConfigurations[configId];
            SetListPosition(configId, config.Location);
            SetListSize(configId, config.NumberOfLines);
        }
    }

    private void Initialize()
    {
        // Clearing drops the old CoordinationList objects along with their items. New ones start
        // empty and pick up their saved configuration from the current preference set in their
        // constructor.
        mCoordinationLists.Clear();
        foreach (var list in StarsConfiguration.Lists)
        {
            var channel = list.CoordinationChannel;
            if (channel != null)
            {
                var cList = mCoordinationListFactory.CreateCoordination(list.Id, list, channel);
                mCoordinationLists[list.Id] = cList;
            }
        }
    }
    
    /// <summary>
    /// Runs every TIME_SHARE_INTERVAL and only toggles the flag, so a blink change appears on the
    /// next Render.
    /// </summary>
    private void ShareTimer_Tick(object? sender, EventArgs e)
    {
        mIsBlinkOff = !mIsBlinkOff;
    }
    
    public void SetListVisible(string listId, bool? visible)
    {
        if (mCoordinationLists.TryGetValue(listId, out var coordinationList))
        {
            coordinationList.SetVisible(visible);
        }
    }

    /// <summary>
    /// Applies to every list, so a null request toggles each title independently according to its
    /// own state.
    /// </summary>
    public void SetListTitleVisible(bool? visible)
    {
        foreach (var list in mCoordinationLists.Values)
        {
            list.SetTitleVisible(visible);
        }
    }

    public void SetListSize(string listId, int listSize)
    {
        if (mCoordinationLists.TryGetValue(listId, out var list))
        {
            list.SetListSize(listSize);
        }
    }

    public bool CoordinationListExists(string listId) => mCoordinationLists.ContainsKey(listId);

    public void SetListPosition(string listId, Point location)
    {
        if (mCoordinationLists.TryGetValue(listId, out var list))
        {
            list.SetPosition(location);
        }
    }

    /// <summary>
    /// Lists with no relevance to our consolidated TCPs are not drawn at all, even if their
    /// configuration says visible.
    /// </summary>
    public void Render()
    {
        foreach (var list in mCoordinationLists)
        {
            if (list.Value.Relevance != CoordinationListRelevance.None)
            {
                list.Value.Render(mIsBlinkOff);
            }
        }
    }

    /// <summary>
    /// A newly received flight plan refreshes the type, beacon code and category of every item for
    /// that aircraft in every list.
    /// </summary>
    public void HandleEvent(FlightPlanReceived evt)
    {
        foreach (var l in mCoordinationLists.Values)
        {
            l.Items.Where(i => i.AircraftId == evt.FlightPlan.AircraftId).Map(PopulateItem);
        }
    }

    /// <summary>
    /// When no flight plan is found, Plan becomes null and the other fields keep their previous
    /// values. The beacon is padded to four characters, so 123 becomes "0123". The category is the
    /// CWT code when RECAT is enabled and the wake turbulence category otherwise, and it stays
    /// empty when the lookup finds nothing.
    /// </summary>
    private void PopulateItem(CoordinationListItem item)
    {
        var fp = mFlightPlanRepository.Get(item.AircraftId);
        item.Plan = fp;
        if (fp != null)
        {
            item.AircraftType = fp.AircraftType;
            var bcn = $"{fp.AssignedBeaconCode}";
            item.BeaconCode = bcn.PadLeft(4, '0');
            item.AircraftCategory = "";

            if (StarsConfiguration.RecatEnabled)
            {
                var recatInfo = mAircraftCwtRepository.Get(fp.AircraftType);
                if (recatInfo != null)
                {
                    item.AircraftCategory = recatInfo.CwtCode;
                }
            }
            else
            {
                var aircraftSpec = mAircraftSpecRepository.Get(fp.AircraftType);
                if (aircraftSpec != null)
                {
                    item.AircraftCategory = aircraftSpec.WakeTurbulenceCategory;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same sender-first rule as CoordinationList.Relevant, but resolves TCPs through the
    /// injected repository and accepts any channel.
    /// </summary>
    private CoordinationListRelevance CoordinationChannelRelevant(StarsCoordinationChannel channel)
    {
        var ourTcps = mDisplayContext.ConsolidatedTcps;
        
        foreach (var tcpSId in channel.SendingTcpIds)
        {
            var tcp = mTcpRepository.GetByUniqueId(tcpSId);
            if (ourTcps.Contains(tcp))
            {
                return CoordinationListRelevance.Sender;
            }
        }
        
        foreach (var receiver in channel.Receivers)
        {
            var tcp = mTcpRepository.GetByUniqueId(receiver.ReceivingTcpId);
            if (ourTcps.Contains(tcp))
            {
                return CoordinationListRelevance.Receiver;
            }
        }

        return CoordinationListRelevance.None;
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Guarded by mIsDisposed, so repeated calls do nothing. Stopping the timer ends the blink
    /// updates, and unregistering stops further event delivery.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed) return;
        
        if (disposing)
        {
            mShareTimer.Stop();
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }
}
