/*
 * Each tearoff gets a new GUID string id when built, and the init accessor lets an object
 * initializer replace it.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public abstract class TearoffBase
{
    protected TearoffBase(AnchoredLocation? location)
    {
        Id = Guid.NewGuid().ToString();
        Location = location;
    }

    public string Id { get; init; }

    public AnchoredLocation? Location { get; set; }
}
