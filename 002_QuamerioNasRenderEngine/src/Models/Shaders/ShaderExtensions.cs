namespace Quamerio.Nas.Render.Engine.Models.Shaders;

internal static class ShaderExtensions
{
  /// <summary>
  ///   Gets the resource name for the shader of the specified <see cref="Shader" />
  /// </summary>
  internal static string GetResourceName(this Shader shader)
  {
    // The embedded file name must equal the enum member name exactly, case included, or the
    // manager cannot find the resource.
    return $"Quamerio.Nas.Render.Engine.Assets.Shaders.{shader}.shader";
  }
}
