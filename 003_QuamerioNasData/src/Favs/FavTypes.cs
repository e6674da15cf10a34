/*
 * Pairs an ARTCC and ARTS identifier with lists of included and excluded modules. Each module
 * carries a geographic boundary and an upper and lower altitude. All properties are required and
 * init-only, so none can be reassigned after the object initializer.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Favs;

public class Fav
{
    public required string Id { get; init; }
    public required string ArtccId { get; init; }
    public required string ArtsId { get; init; }
    public required string FavId { get; init; }
    public required List<FavModule> Modules { get; init; }
    public required List<FavModule> ExcludeModules { get; init; }
}

public class FavModule
{
    public required string Id { get; init; }
    public required int ModuleId { get; init; }
    public required int UpperAlt { get; init; }
    public required int LowerAlt { get; init; }
    public required GeoRegion Boundary { get; init; }
}
