using Quamerio.Nas.Crc.Commands;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// Hands keyboard control to the area behind the given border line. The server has no call for
/// this, so no handler is registered and the command bus reports it.
/// </summary>
public static class TransferControl
{
    public record Command(string BorderLine) : ICommand, IRequireActiveServerSession;
}

/// <summary>
/// Tells the aircraft to contact the given sector on the given frequency; handled like
/// TransferControl.
/// </summary>
public static class ContactOtherSectorFrequency
{
    public record Command(string Frequency, string SectorId) : ICommand, IRequireActiveServerSession;
}
