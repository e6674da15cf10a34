/*
 * Tears the repository down at most once: explicit disposal unregisters it from the event bus,
 * cancels any aircraft subscription and empties the aircraft table.
 */
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

public partial class TowerCabAircraftRepository
{
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;

        if (disposing)
        {
            EventBus.Unregister(this);

            // Stays null until the DisplayLoaded handler's await has completed.
            if (mAircraftSubscription is not null)
                mEntitySubscriptionManager.CancelEntitySubscription(mAircraftSubscription);

            mAircraft.Clear();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
