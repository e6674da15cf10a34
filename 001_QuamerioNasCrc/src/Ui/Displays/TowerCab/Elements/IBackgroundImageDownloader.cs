/*
 * Reports the ImageDownloadStatus for an airport id and a highRes flag.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

public interface IBackgroundImageDownloader
{
    ImageDownloadStatus GetStatus(
        string airportId,
        bool highRes);
}
