/*
 * Holds startup progress text for data binding. The constructor registers with EventBus,
 * HandleEvent copies each StartupStatusChanged status into Status, and a real change raises
 * PropertyChanged. Dispose unregisters from EventBus.
 */
using System;
using System.ComponentModel;
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Ui.Startup;

public class StartupWindowViewModel : IDisposable, INotifyPropertyChanged {
  private bool mIsDisposed = false;
  private string mStatus = "";

  public event PropertyChangedEventHandler? PropertyChanged;

  public string Status {
    get => mStatus;
    private set {
      // Ordinal comparison means resending identical text raises no notification.
      if (String.Equals(mStatus, value, StringComparison.Ordinal)) {
        return;
      }
      mStatus = value;
      OnPropertyChanged(nameof(Status));
    }
  }

  public StartupWindowViewModel() {
    EventBus.Register(this);
  }

  public void HandleEvent(StartupStatusChanged evt) {
    Status = evt.Status;
  }

  protected void OnPropertyChanged(string propertyName) {
    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
  }

  protected virtual void Dispose(bool disposing) {
    // Repeated Dispose calls return here, so Unregister runs at most once.
    if (mIsDisposed) {
      return;
    }

    if (disposing) {
      EventBus.Unregister(this);
    }

    mIsDisposed = true;
  }

  public void Dispose() {
    // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
    Dispose(disposing: true);
    GC.SuppressFinalize(this);
  }
}
