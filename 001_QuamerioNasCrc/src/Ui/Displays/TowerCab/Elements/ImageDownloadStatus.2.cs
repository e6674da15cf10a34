namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

/// <summary>
/// CheckingForUpdate is first, so it is the default status.
/// </summary>
public enum ImageDownloadStatus
{
    CheckingForUpdate,
    Downloading,
    Available,
    NotFound,
    Failed,
}
