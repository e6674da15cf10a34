/*
 * Wraps a native player identified by the index createPlayer returns, forwarding play, stop, loop
 * and volume calls and raising MediaEnded when native code reports playback done.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Sounds;

public class SoundPlayer {
  public event EventHandler? MediaEnded;

  // see: https://learn.microsoft.com/en-us/dotnet/standard/native-interop/cdecl-callbacks-and-stdcall-callbacks
  private readonly uint index;
  /// <summary>
  /// Kept in a field so the delegate given to native code stays reachable and is not collected
  /// while the player can still call it.
  /// </summary>
  private readonly SoundPlayerNative.DoneCallback doneCallback;

  public SoundPlayer(string path) {
    this.index = SoundPlayerNative.createPlayer(path);
    this.doneCallback = () => this.MediaEnded?.Invoke(null, EventArgs.Empty);
    SoundPlayerNative.setCallback(this.index, this.doneCallback);
  }

  public void Play() {
    SoundPlayerNative.play(this.index);
  }

  public void Stop() {
    SoundPlayerNative.stop(this.index);
  }

  public void PlayLooping() {
    SoundPlayerNative.loop(this.index);
  }

  public void SetVolume(float volume) {
    SoundPlayerNative.setVolume(this.index, volume);
  }
}
