using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.OpenPositions;

public partial class OpenPositionRepository : IOpenPositionRepository
{
    private bool mIsDisposed;
    private EntitySubscription? mOpenPositionsSubscription;
    private readonly Dictionary<string, OpenPositionDto> mOpenPositions = new();
    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly IGlobalTcpRepository mGlobalTcpRepository;

    public OpenPositionRepository(
        ISessionManager sessionManager,
        IEntitySubscriptionManager entitySubscriptionManager,
        IGlobalTcpRepository globalTcpRepository)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mGlobalTcpRepository = globalTcpRepository;
        EventBus.Register(this);
    }

    public async void HandleEvent(ClientSessionStarted _)
    {
        // The field stays null until the await completes, and Dispose allows for that.
        mOpenPositionsSubscription = await mEntitySubscriptionManager.SubscribeToEntities<OpenPositionDto>(
            Topic.OpenPositions(mSessionManager.CurrentSession.PrimaryFacility?.Id ?? mSessionManager.CurrentSession.Profile.ArtccId),
            ReceiveOpenPosition, deleteAction: DeleteOpenPosition, replaceOrReuse: mOpenPositionsSubscription);
    }

    public void HandleEvent(Disconnected _)
    {
        // The keys are copied before Clear, so each OpenPositionDeleted handler already sees an
        // empty repository.
        var ids = mOpenPositions.Keys.ToArray();
        mOpenPositions.Clear();

        foreach (var id in ids)
        {
            EventBus.Publish(this, new OpenPositionDeleted(id));
        }            
    }

    private void ReceiveOpenPosition(OpenPositionDto openPosition)
    {
        // The DTO is changed in place before it is stored and published, so listeners never see
        // the dropped strings.
        RemoveUnusableHandoffStrings(openPosition);
        
        // The same Id overwrites the earlier entry, so an update replaces a position rather than
        // adding another.
        mOpenPositions[openPosition.Id] = openPosition;
        EventBus.Publish(this, new OpenPositionReceived(openPosition));
    }

    private void DeleteOpenPosition(string id)
    {
        // An unknown or repeated id publishes nothing.
        if (mOpenPositions.Remove(id))
        {
            EventBus.Publish(this, new OpenPositionDeleted(id));
        }
    }

    private void RemoveUnusableHandoffStrings(OpenPositionDto openPosition)
    {
        // We can only know which of our handoff strings are valid for the other position if the other position is using lists TCPs and the operating initial (for whichever facility type will
        // handle the flight). So for now, if we have an operating initial, assume that, and any time we can't determine the list TCP, then we can't show any single digits that
        // the other position may not actually recognize. That's ok, since the majority of flights would go to the primary TCP anyway, which always has a 2 letter + digit string.

        if (mSessionManager.CurrentSession.PrimaryPosition.StarsConfiguration == null)
        {
            // Each early return keeps every handoff string the position sent.
            return;
        }

        if (openPosition.Subset == null)
        {
            return;
        }

        // For now, we will only filter placeholder handoff strings if the position is using lists, and for the same facility we are running the radar in.
        if (mSessionManager.CurrentSession.PrimaryRadarFacility == null || openPosition.RadarFacilityId != mSessionManager.CurrentSession.PrimaryRadarFacility.Id)
        {
            return;
        }

        // Only bare single-digit strings are dropped here, such as "2"; "1C" and single letters
        // stay. Example: ["2","A","1C"] becomes ["A","1C"].
        openPosition.ValidHandoffStrings.RemoveAll(s => DigitsRegex().IsMatch(s));

        var list = mGlobalTcpRepository.Get(mSessionManager.CurrentSession.PrimaryPosition.StarsConfiguration.TcpId);
        // A different subset also loses every remaining one-character string, so the example above
        // ends as ["1C"].
        if (openPosition.Subset.Value != list.Subset)
        {
            // different subset, no handoffs to other lists
            openPosition.ValidHandoffStrings.RemoveAll(s => s.Length == 1);
        }
    }

    /// <summary>
    /// Find an open position who has the specified handoff string.
    /// </summary>
    public OpenPositionDto? FindOneByHandoffString(string handoffString)
    {
        // Prioritize...
        // 1. Primary positions first.
        // 2. Active positions second.
        // 3. Otherwise, just return something that matches the handoff string.
        var primaryMatch = mOpenPositions.Values
            .Where(p => p.PrimaryHandoffString == handoffString)
            .OrderByDescending(p => p.IsActive)
            .OrderByDescending(p => p.IsPrimary)
            .FirstOrDefault();
        // The second OrderByDescending is a stable sort, so primary positions come first and
        // IsActive only breaks ties among them. This pass looks at PrimaryHandoffString only, not
        // ValidHandoffStrings.
        if (primaryMatch is not null)
        {
            return primaryMatch;
        }

        var matches = FindByHandoffString(handoffString);
        // When several positions list the string, the result is null rather than an arbitrary
        // pick.
        if (matches.Count == 1)
        {
            return matches[0];
        }

        return null;
    }

    /// <summary>
    /// Find an open position who has the specified callsign.
    /// </summary>
    public OpenPositionDto? FindOneByCallsign(string callsign)
    {
        return mOpenPositions.Values
            .Where(p => p.Callsign == callsign)
            .OrderByDescending(p => p.IsPrimary)
            .FirstOrDefault();
    }
    
    /// <summary>
    /// Find open positions who have the specified handoff string.
    /// </summary>
    private List<OpenPositionDto> FindByHandoffString(string handoffString)
    {
        return mOpenPositions.Values.Where(p => p.ValidHandoffStrings.Contains(handoffString)).ToList();
    }

    public string? FindAccId(string facilityId)
    {
        // The first position with that facility wins. The result is null when none matches or its
        // CaatsAccId is null.
        return mOpenPositions.Values.FirstOrDefault(p => p.FacilityId == facilityId)?.CaatsAccId;
    }

    public bool IsActiveAsPrimary(SectorSpec sector)
    {
        return mOpenPositions.Values.Any(p => 
            p.IsActive &&
            p.IsPrimary &&
            p.RadarFacilityId == sector.FacilityId &&
            p.Subset == sector.Subset &&
            p.SectorId == sector.SectorId);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls do nothing.
        if (mIsDisposed)
        {
            return;
        }
        
        if (disposing)
        {
            EventBus.Unregister(this);

            if (mOpenPositionsSubscription is not null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mOpenPositionsSubscription);
            }
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    [GeneratedRegex(@"^\d$")]
    private static partial Regex DigitsRegex();
}
