/*
 * Maps aircraft IDs to line numbers and back for one display. It uses two dictionaries fed by a
 * subscription on the display's radar facility that starts on sign-in. On sign-out the
 * subscription is cancelled and both maps are cleared. Each received entry is written into both
 * maps, and a delete by aircraft ID removes every number entry that points at that aircraft.
 */
using System;
using System.Collections.Generic;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Input;

public class LineNumberRepository : ILineNumberRepository, IDisposable
{
    private bool mIsDisposed;
    /// <summary>
    /// Both maps hold the same entries seen from each side; GetAircraftId reads mByNumber and
    /// GetNumber reads mByAircraftId.
    /// </summary>
    private readonly Dictionary<string, StarsLineNumberDto> mByAircraftId = new();
    private readonly Dictionary<int, StarsLineNumberDto> mByNumber = new();

    private EntitySubscription? mSubscription;

    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly StarsDisplayContext mDisplayContext;

    public LineNumberRepository(IEntitySubscriptionManager entitySubscriptionManager, StarsDisplayContext displayContext)
    {
        mEntitySubscriptionManager = entitySubscriptionManager;
        mDisplayContext = displayContext;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <summary>
    /// The field is set only after the await completes, so an early sign-out may find it unset.
    /// </summary>
    public async void HandleEvent(DisplaySignedIn evt)
    {
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<StarsLineNumberDto>(
            Topic.StarsLineNumbers(mDisplayContext.RadarFacility.Id),
            ReceiveLineNumber,
            null,
            DeleteLineNumber,
            null);
    }

    public async void HandleEvent(DisplaySignedOut evt)
    {
        if (mSubscription != null)
        {
            await mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }
        mByAircraftId.Clear();
        mByNumber.Clear();
    }

    /// <summary>
    /// Indexer assignment rather than Add lets a repeated aircraft ID or number replace the earlier
    /// entry instead of throwing.
    /// </summary>
    private void ReceiveLineNumber(StarsLineNumberDto dto)
    {
        mByAircraftId[dto.AircraftId] = dto;
        mByNumber[dto.Number] = dto;
    }

    private void DeleteLineNumber(string aircraftId)
    {
        mByAircraftId.Remove(aircraftId);
        // Numbers are removed by scanning values for the aircraft rather than by key, so if
        // numbers 3 and 7 both point at it, both entries go.
        mByNumber.RemoveAll((key, val) => val.AircraftId == aircraftId);
    }

    /// <summary>Returns the aircraft ID associated with a line number.</summary>
    public string? GetAircraftId(int lineNumber) => mByNumber.GetValueOrDefault(lineNumber)?.AircraftId;

    /// <summary>Returns the line number associated with an aircraft ID.</summary>
    public int? GetNumber(string aircraftId) => mByAircraftId.GetValueOrDefault(aircraftId)?.Number;

    /// <summary>
    /// The subscription is cancelled here without awaiting the returned task.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed) return;

        if (disposing)
        {
            EventBus.Unregister(this);
            if (mSubscription != null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }
        }

        mIsDisposed = true;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
