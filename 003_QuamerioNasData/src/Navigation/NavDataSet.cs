using ProtoBuf;

namespace Quamerio.Nas.Data.Navigation;

/// <summary>
/// A dataset containing all the navigational data.
/// </summary>
[ProtoContract]
public class NavDataSet
{
    /// <summary>
    /// Load from a Protobuf encoded file.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static async Task<NavDataSet> Load(string path) =>
        await Task.Run(() =>
        {
            // Runs on the thread pool so file reading and decoding do not block the caller.
            using var fs = File.OpenRead(path);
            return Serializer.Deserialize<NavDataSet>(fs);
        }).ConfigureAwait(false);

    /// <summary>
    /// Load from a protobuf stream.
    /// </summary>
    /// <param name="stream">The stream containing the protobuf data</param>
    /// <returns>The navdata</returns>
    public static NavDataSet Load(Stream stream) => Serializer.Deserialize<NavDataSet>(stream);
    
    /// <summary>
    /// Save as a Protobuf encoded file.
    /// </summary>
    /// <param name="path"></param>
    public async Task Save(string path) => await Task.Run(() =>
    {
        // File.Create overwrites any existing file at this path.
        using var fs = File.Create(path);
        Serializer.Serialize(fs, this);
    }).ConfigureAwait(false);

    /// <summary>
    /// Tags 1 to 5 are the file format; an empty list writes nothing and loads as empty.
    /// </summary>
    [ProtoMember(1)] public List<Airport> Airports { get; init; } = [];
    [ProtoMember(2)] public List<Fix> Fixes { get; init; } = [];
    [ProtoMember(3)] public List<Airway> Airways { get; init; } = [];
    [ProtoMember(4)] public List<Sid> Sids { get; init; } = [];
    [ProtoMember(5)] public List<Star> Stars { get; init; } = [];
}
