using System.Reflection;
using System.Text;

namespace Quamerio.Nas.Render.Engine.Models.Shaders;

/// <summary>
///     A class that manages loading and using shader programs.
/// </summary>
internal class ShaderManager : Deconstructable
{
  private const string SHADER_HEADER = "#shader";
  private const string VERTEX_HEADER = "vertex";
  private const string FRAGMENT_HEADER = "fragment";

  private readonly Dictionary<Shader, ShaderProgram> mShaders = new();

  internal ShaderManager()
  {
    ShaderType? shaderType;
    Assembly assembly = Assembly.GetExecutingAssembly();

    // Every Shader enum value needs an embedded resource. If one is missing, the programs already
    // built are torn down and construction aborts.
    foreach (Shader shader in Enum.GetValues(typeof(Shader)).Cast<Shader>())
    {
      Stream? stream = assembly.GetManifestResourceStream(shader.GetResourceName());

      if (stream == null)
      {
        Deconstruct();
        throw new ApplicationException("Unable to locate shader");
      }
      // Copy stream to a memory stream
      MemoryStream ms = new();
      stream.CopyTo(ms);
      ms.Position = 0;

      StringBuilder vertexCode = new(), fragmentCode = new();

      // Reset for each file, so lines before this file's first header are dropped and never join
      // the previous file's last section.
      shaderType = null;

      using StreamReader reader = new(ms, Encoding.UTF8);
      while (reader.ReadLine() is { } line)
      {
        // Matched by substring, so any line containing "#shader" only switches section and is
        // never copied. If it contains both words, "vertex" wins. A repeated header appends to the
        // same section.
        if (line.Contains(SHADER_HEADER))
        {
          if (line.Contains(VERTEX_HEADER))
          {
            shaderType = ShaderType.Vertex;
          }
          else if (line.Contains(FRAGMENT_HEADER))
          {
            shaderType = ShaderType.Fragment;
          }
        }
        else
        {
          switch (shaderType)
          {
            case ShaderType.Vertex:
              vertexCode.AppendLine(line);
              break;
            case ShaderType.Fragment:
              fragmentCode.AppendLine(line);
              break;
          }
        }
      }

      // we're now finished reading, we've got our text!
      mShaders.Add(shader, new ShaderProgram(vertexCode.ToString(), fragmentCode.ToString()));
    }
  }

  /// <summary>
  ///     Gets a shader program.
  /// </summary>
  internal ShaderProgram Get(Shader shader)
  {
    // The constructor loads every enum value, so this only throws for a value outside the defined
    // members.
    if (mShaders.TryGetValue(shader, out var value)) return value;
    throw new ArgumentException("Shader not loaded", nameof(shader));
  }

  /// <summary>
  ///     Deconstructs the shader manager and all shader programs.
  /// </summary>
  internal override void Deconstruct()
  {
    if (mIsDeconstructed)
    {
      return;
    }
    // Each program is released before the base call marks this manager as done, and the early
    // return stops a second pass.
    mShaders.Values.ToList().ForEach(s => s.Deconstruct());
    base.Deconstruct();
  }

  /// <summary>
  ///   The name of the shader type.
  /// </summary>
  private enum ShaderType
  {
    /// <summary>
    ///   The vertex shader.
    /// </summary>
    Vertex,

    /// <summary>
    ///   The fragment shader.
    /// </summary>
    Fragment
  }
}
