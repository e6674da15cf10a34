/*
 * Tracks image download states. IsFinal is false only for CheckingForUpdate and Downloading; every
 * other state counts as final.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

public enum ImageDownloadStatus
{
    CheckingForUpdate,
    UpdateAvailable,
    CurrentVersion,
    Downloading,
    Unfinished,
    Available,
    NotFound,
    Failed,
}

public static class ImageDownloadStatusExtensions
{
    public static bool IsFinal(this ImageDownloadStatus status) => status switch
    {
        ImageDownloadStatus.CheckingForUpdate => false,
        ImageDownloadStatus.Downloading => false,
        _ => true
    };
}
