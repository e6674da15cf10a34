namespace Quamerio.Nas.Tests.App;

/// <summary>
/// The app's event bus and paths are process-wide, so its tests run one at a time.
/// </summary>
[CollectionDefinition("App", DisableParallelization = true)]
public class AppCollection
{
}
