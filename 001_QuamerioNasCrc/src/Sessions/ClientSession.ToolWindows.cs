using Ninject;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.ToolWindows;

namespace Quamerio.Nas.Crc.Sessions;

/// <summary>
/// Opens the profile's tool windows once the session has started; each closes itself when it ends.
/// </summary>
public partial class ClientSession
{
    [Inject]
    public IToolWindowFactory ToolWindowFactory { private get; set; } = null!;

    public void HandleEvent(ClientSessionStarted _)
    {
        foreach (var settings in Profile.AllToolWindowSettings)
        {
            ToolWindowFactory.CreateToolWindow(settings, Profile);
        }
    }
}
