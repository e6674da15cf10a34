namespace Quamerio.Nas.Render.Engine.Models.Shaders;

internal static class ShaderUniformExtensions
{
  /// <summary>
  ///     Gets the string representation of the specified <see cref="ShaderUniform" />.
  /// </summary>
  internal static string GetName(this ShaderUniform uniform)
  {
    // The enum member name with its first letter lowered, e.g. ModelView becomes modelView. It
    // must equal the GLSL uniform name exactly.
    string name = uniform.ToString();
    return char.ToLowerInvariant(name[0]) + name[1..];
  }
}
