namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

/// <summary>
/// Characters of the STARS font drawn as position symbols of tracks without an owner symbol.
/// </summary>
public enum StarsPositionSymbol
{
    V = 'V',
    Asterisk = '*',
    NonParticipatingAirplane = '/',
    UncorrelatedTrackedTarget = '+',
}
