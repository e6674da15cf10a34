// Stands in for the network's tower cab image service: the aerial image of an airport, asked for as
// {airport}-LowRes.jpg or -HighRes.jpg, is served from data/tower-cab-images/{artcc}/ (PNG, which the
// client's image loader reads by its content); make_tower_cab_images.py draws them.
namespace NasServer;

public static class TowerCabImages
{
    public static void MapTowerCabImages(this WebApplication app, string dataPath)
    {
        app.MapGet("/tower-cab-images/{artccId}/{imageName}.jpg", (string artccId, string imageName) =>
        {
            var path = Path.Combine(dataPath, "tower-cab-images", artccId, $"{imageName}.png");
            return File.Exists(path) ? Results.File(path, "image/png") : Results.NotFound();
        });
    }
}
