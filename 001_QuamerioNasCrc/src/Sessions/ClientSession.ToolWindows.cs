using Ninject;
using Quamerio.Nas.Crc.Ui.ToolWindows;

namespace Quamerio.Nas.Crc.Sessions;

/// <summary>
/// Opens the profile's tool windows as the session starts, before ClientSessionStarted is published
/// so that the services their view models create receive it; each closes itself when it ends.
/// </summary>
public partial class ClientSession
{
    [Inject]
    public IToolWindowFactory ToolWindowFactory { private get; set; } = null!;

    partial void OpenToolWindows()
    {
        foreach (var settings in Profile.AllToolWindowSettings)
        {
            ToolWindowFactory.CreateToolWindow(settings, Profile);
        }
    }
}
