/*
 * A display tied to a facility and a position; sign-in and activation are each a flag paired with
 * methods to turn them on and off.
 */
namespace Quamerio.Nas.Crc.Ui.Displays;

public interface IPositionSpecificDisplay
{
    public string FacilityId { get; }
    public string PositionId { get; }

    public bool IsSignedIn { get; }
    public bool IsActive { get; }

    public void SignIn();
    public void SignOut();
    public void Activate();
    public void Deactivate();
}
