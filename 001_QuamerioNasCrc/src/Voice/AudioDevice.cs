namespace Quamerio.Nas.Crc.Voice;

/// <summary>
/// An audio API the voice library offers, as it reports it.
/// </summary>
public record AudioApi(uint Id, string Name);

/// <summary>
/// An input or output device of the selected audio API.
/// </summary>
public record AudioDevice(string Id, string Name, bool IsDefault);
