using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Quamerio.Nas.Crc.Utils;

/// <summary>
/// Binds a type name read from JSON only to a plain type of the program's own assemblies, so a
/// profile or settings file from elsewhere cannot have any other type created.
/// </summary>
public class ProgramTypesBinder : DefaultSerializationBinder
{
    private const string PROGRAM_ASSEMBLY_PREFIX = "Quamerio.Nas.";

    public override Type BindToType(string? assemblyName, string typeName)
    {
        // A generic type name carries the names of its arguments, which may be of any assembly.
        if (assemblyName?.StartsWith(PROGRAM_ASSEMBLY_PREFIX, StringComparison.Ordinal) != true || typeName.Contains('['))
        {
            throw new JsonSerializationException($"Type '{typeName}, {assemblyName}' is not a type of this program.");
        }

        return base.BindToType(assemblyName, typeName);
    }
}
