/*
 * Holds one STARS coordination list's items together with the on-screen list that draws them and
 * the display settings that list uses. The constructor asks the factory for the drawn list and
 * reuses a saved configuration from the current preference set when one exists. Otherwise the
 * first Render, SetVisible or SetTitleVisible call creates a centred default and stores it in the
 * preference set, while SetPosition creates one without centring. Relevance is recomputed on every
 * read by comparing the channel's sending and receiving TCPs with the TCPs consolidated at this
 * display. CoordinationListItem copies one DTO entry and leaves its flight-plan fields to be
 * filled in later.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

public class CoordinationList
{
    public string Id { get; }
    
    private readonly SystemListCoordination mSystemList;
    private readonly StarsDisplayContext mDisplayContext;
    
    /// <summary>
    /// Read through the display context each time, so a preference-set switch is seen without
    /// rebuilding the list.
    /// </summary>
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;
    
    /// <summary>
    /// Not cached: every read repeats the TCP lookups in Relevant, so callers that read it inside a
    /// loop pay for them each time.
    /// </summary>
    public CoordinationListRelevance Relevance => Relevant();
    public StarsCoordinationChannel Channel { get; }
    public StarsList StarsListConfiguration { get; } 
    public bool AutoAcknowledge { get; set; }
    
    public List<CoordinationListItem> Items { get; } = new();
    
    public CoordinationList(StarsDisplayContext displayContext, string id, StarsList list, StarsCoordinationChannel channel, ISystemListFactory systemListFactory)
    {
        Id = id;
        mDisplayContext = displayContext;
        // Created before Config is assigned because the factory receives this instance. The saved
        // configuration is attached right after, when the preference set has one under the list's
        // id.
        mSystemList = systemListFactory.CreateCoordination(this);
        Channel = channel;
        StarsListConfiguration = list;
        if (CurrentPrefSet.ListConfigurations.TryGetValue(list.Id, out var config))
        {
            mSystemList.Config = config;
        }
    }
    
    /// <summary>
    /// The default is placed at the centre of the display, visible, with as many lines as the list
    /// definition allows. For example, a 1024x768 display gives location (512, 384). An existing
    /// configuration is left alone.
    /// </summary>
    private void CreateConfig()
    {
        if (mSystemList.Config != null) return;
        
        mSystemList.Config = new SystemListConfiguration
        {
            NumberOfLines = StarsListConfiguration.NumberOfEntries,
            Location = new Point(mDisplayContext.Size.Width / 2, mDisplayContext.Size.Height / 2),
            Visible = true
        };
        // Storing it under Id keeps the placement in the preference set, so the next lookup for
        // this id finds it.
        CurrentPrefSet.ListConfigurations[Id] = mSystemList.Config;
    }

    public void Render(bool isBlinkOff)
    {
        if (mSystemList.Config == null)
            CreateConfig();
        mSystemList.Render(isBlinkOff);
    }
    
    /// <summary>
    /// A null argument toggles visibility; true or false sets it directly.
    /// </summary>
    public void SetVisible(bool? visible)
    {
        if (mSystemList.Config == null)
            CreateConfig();
        if (!visible.HasValue)
        {
            mSystemList.Config.Visible = !mSystemList.Config.Visible;
        }
        else
        {
            mSystemList.Config.Visible = visible.Value;
        }
    }
    
    /// <summary>
    /// Showing the title means setting an expiry 30 seconds from now in UTC, and null turns it off.
    /// With a null argument, a pending expiry is cleared and a missing expiry starts a new
    /// 30-second window.
    /// </summary>
    public void SetTitleVisible(bool? visible)
    {
        if (mSystemList.Config == null)
            CreateConfig();
        if (mSystemList.Config == null) return;
        if (visible.HasValue)
        {
            mSystemList.Config.ShowTitleUntil = visible.Value
                ? DateTime.UtcNow.AddSeconds(30)
                : null;
        }
        else
        {
            if (mSystemList.Config.ShowTitleUntil != null)
            {
                mSystemList.Config.ShowTitleUntil = null;
            }
            else
            {
                mSystemList.Config.ShowTitleUntil = DateTime.UtcNow.AddSeconds(30);
            }
        }
    }

    /// <summary>
    /// Changes the shared list definition's entry count, not NumberOfLines in an existing display
    /// configuration, so only configurations created afterwards take the new count.
    /// </summary>
    public void SetListSize(int size)
    {
        StarsListConfiguration.NumberOfEntries = size;
    }
    
    /// <summary>
    /// Unlike CreateConfig, a configuration made here gets no centred default, because the location
    /// is set right after.
    /// </summary>
    public void SetPosition(Point location)
    {
        if (mSystemList.Config == null)
        {
            mSystemList.Config = new SystemListConfiguration
            {
                NumberOfLines = StarsListConfiguration.NumberOfEntries,
                Visible = true
            };
            
            CurrentPrefSet.ListConfigurations[Id] = mSystemList.Config;
        }

        mSystemList.Config.Location = location;
    }

    /// <summary>
    /// On the receiving side (Receiver or Both), only items whose status differs from the enum's
    /// default value count. The sending side counts every item.
    /// </summary>
    public bool HasVisibleItems()
    {
        if (Relevance.IsReceiver())
        {
            return Items.Any(i => i.Status != default(StarsCoordinationStatus));
        }
        return Items.Count > 0;
    }

    public int NumberOfVisibleItems()
    {
        if (Relevance.IsReceiver())
        {
            return Items.Count(i => i.Status != default(StarsCoordinationStatus));
        }
        return Items.Count;
    }

    /// <summary>
    /// Sending TCPs are checked first, so a display consolidating both a sender and a receiver of
    /// the channel gets Sender; this method never returns Both. TCP ids are resolved through the
    /// display's repository on each call.
    /// </summary>
    private CoordinationListRelevance Relevant()
    {
        var ourTcps = mDisplayContext.ConsolidatedTcps;
        
        foreach (var tcpSId in Channel.SendingTcpIds)
        {
            var tcp = mDisplayContext.TcpRepository.GetByUniqueId(tcpSId);
            if (ourTcps.Contains(tcp))
            {
                return CoordinationListRelevance.Sender;
            }
        }
            
        foreach (var receiver in Channel.Receivers)
        {
            var tcp = mDisplayContext.TcpRepository.GetByUniqueId(receiver.ReceivingTcpId);
            if (ourTcps.Contains(tcp))
            {
                return CoordinationListRelevance.Receiver;
            }
        }

        return CoordinationListRelevance.None;
    }
}
/// <summary>
/// One line of a coordination list. Status, message, origin, expiry and exit fix come from the DTO.
/// The other text fields start as empty strings, and the manager's PopulateItem later fills Plan,
/// beacon code, type and category.
/// </summary>
public class CoordinationListItem
{
    public string Id { get; }
    public string AircraftId { get; }
    public StarsCoordinationStatus Status { get; set; }
    public string? Message { get; set; }
    public Tcp OriginTcp { get; set; }
    public DateTime ExpireTime { get; set; }
    public FlightPlan Plan { get; set; }
    public int LineNumber { get; set; }
    public string BeaconCode { get; set; }
    public string OwningTcp { get; set; }
    public string EntryFix { get; set; }
    public string ExitFix { get; set; }
    public string AircraftType { get; set; }
    public string AircraftCategory { get; set; }
    public bool IsAcknowledged => Status == StarsCoordinationStatus.Acknowledged;
    public bool IsRecalled => Status == StarsCoordinationStatus.Recalled;
    
    public CoordinationListItem(StarsCoordinationListItemDto dto, int lineNumber)
    {
        Id = dto.Id;
        AircraftId = dto.AircraftId;
        Status = dto.Status;
        Message = dto.Message;
        OriginTcp = dto.OriginTcp;
        ExpireTime = dto.ExpireTime;
        LineNumber = lineNumber;
        BeaconCode = "";
        OwningTcp = "";
        EntryFix = "";
        ExitFix = dto.ExitFix;
        AircraftType = "";
        AircraftCategory = "";
    }
}
