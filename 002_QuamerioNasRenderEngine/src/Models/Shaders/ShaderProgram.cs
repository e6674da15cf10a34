using OpenTK.Graphics.OpenGL;
using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Models.Shaders;

/// <summary>
///     A class that represents a shader program. Instances can be created using a <see cref="ShaderManager" />.
/// </summary>
internal class ShaderProgram : Deconstructable
{
  /// <summary>
  ///     The handle to the shader program.
  /// </summary>
  private readonly int mShaderProgramHandle;

  /// <summary>
  ///     The handle to the vertex shader.
  /// </summary>
  private readonly int mVertexShaderHandle;

  /// <summary>
  ///     The handle to the fragment shader.
  /// </summary>
  private readonly int mFragmentShaderHandle;

  /// <summary>
  ///     Contains information about a uniform in the shader.
  /// </summary>
  /// <param name="Name">The name of the uniform.</param>
  /// <param name="Location">The location of the uniform.</param>
  /// <param name="Type">The type of the uniform.</param>
  private sealed record ShaderUniform(string Name, int Location, ActiveUniformType Type);

  /// <summary>
  ///     The list of uniforms that are active in the shader.
  /// </summary>
  private readonly ShaderUniform[] mUniforms;

  /// <summary>
  ///     Creates a <see cref="ShaderProgram" /> for shader program.
  /// </summary>
  internal ShaderProgram(string vertexShaderCode, string fragmentShaderCode)
  {
    // Create the vertex and fragment shaders

    // Compile the vertex and fragment shader into an executable shader program
    mVertexShaderHandle = CompileShader(vertexShaderCode, ShaderType.VertexShader);
    mFragmentShaderHandle = CompileShader(fragmentShaderCode, ShaderType.FragmentShader);
    // CompileShader throws on any non-empty info log, so compiler warnings also abort
    // construction.
    mShaderProgramHandle = CreateLinkProgram(mVertexShaderHandle, mFragmentShaderHandle);

    // When the shader program is linked, it no longer needs the individual shaders attached to it; the
    // compiled code is copied into the shader program. Detach them, and then delete them.
    GL.DeleteShader(mVertexShaderHandle);
    GL.DeleteShader(mFragmentShaderHandle);


    // Get the information on uniforms.
    mUniforms = CreateUniformList(mShaderProgramHandle);
  }

  /// <summary>
  ///     Sets the active program for the shader.
  /// </summary>
  internal void Use()
  {
    GL.UseProgram(mShaderProgramHandle);
  }

  /// <summary>
  ///     Sets the a uniform to have the givem value.
  /// </summary>
  /// <param name="uniform">The uniform to set.</param>
  /// <param name="i">The value for the uniform.</param>
  internal void SetUniform(Models.Shaders.ShaderUniform uniform, uint i)
  {
    // A type that differs from the GLSL declaration throws rather than converting, e.g. a uint for
    // an int uniform.
    var u = GetShaderUniform(uniform);

    if (u.Type != ActiveUniformType.UnsignedInt)
      throw new ArgumentException("Uniform type is not UnsignedInt", nameof(uniform));

    // Binds this program, sets the value, then unbinds. After any setter no program is current, so
    // callers must Use() again before drawing.
    Use();
    GL.Uniform1(u.Location, i);
    GL.UseProgram(0);
  }

  /// <summary>
  ///   Sets the a uniform to have the given value.
  /// </summary>
  /// <param name="uniform">The uniform to set.</param>
  /// <param name="i">The value for the uniform.</param>
  internal void SetUniform(Models.Shaders.ShaderUniform uniform, int i)
  {
    var u = GetShaderUniform(uniform);

    if (u.Type != ActiveUniformType.Int)
      throw new ArgumentException("Uniform type is not Int", nameof(uniform));

    Use();
    GL.Uniform1(u.Location, i);
    GL.UseProgram(0);
  }

  /// <summary>
  ///  Sets the a uniform to have the given value.
  /// </summary>
  /// <param name="uniform">The uniform to set.</param>
  /// <param name="f">The value for the uniform.</param>
  internal void SetUniform(Models.Shaders.ShaderUniform uniform, float f)
  {
    var u = GetShaderUniform(uniform);

    if (u.Type != ActiveUniformType.Float)
      throw new ArgumentException("Uniform type is not Float", nameof(uniform));

    Use();
    GL.Uniform1(u.Location, f);
    GL.UseProgram(0);
  }

  /// <summary>
  ///     Sets the a uniform to have the given value.
  /// </summary>
  /// <param name="uniform">The uniform to set.</param>
  /// <param name="vector">The value for the uniform.</param>
  internal void SetUniform(Models.Shaders.ShaderUniform uniform, Vector2 vector)
  {
    var u = GetShaderUniform(uniform);

    if (u.Type != ActiveUniformType.FloatVec2)
      throw new ArgumentException("Uniform type is not FloatVec2", nameof(uniform));

    Use();
    GL.Uniform2(u.Location, vector.X, vector.Y);
    GL.UseProgram(0);
  }

  /// <summary>
  ///     Sets the a uniform to have the given value.
  /// </summary>
  /// <param name="uniform">The uniform to set.</param>
  /// <param name="vector">The value for the uniform.</param>
  internal void SetUniform(Models.Shaders.ShaderUniform uniform, Vector4 vector)
  {
    var u = GetShaderUniform(uniform);

    if (u.Type != ActiveUniformType.FloatVec4)
      throw new ArgumentException("Uniform type is not FloatVec4", nameof(uniform));

    Use();
    GL.Uniform4(u.Location, vector.X, vector.Y, vector.Z, vector.W);
    GL.UseProgram(0);
  }

  /// <summary>
  ///     Sets the a uniform to have the given value.
  /// </summary>
  /// <param name="uniform">The uniform to set.</param>
  /// <param name="matrix">The value for the uniform.</param>
  internal void SetUniform(Models.Shaders.ShaderUniform uniform, Matrix4x4 matrix)
  {
    var u = GetShaderUniform(uniform);

    if (u.Type != ActiveUniformType.FloatMat4)
      throw new ArgumentException("Uniform type is not FloatMat4", nameof(uniform));

    // Flattened row by row and passed untransposed. GLSL reads it column-major and so sees the
    // transpose, which puts the System.Numerics translation M41..M43 in the fourth column that
    // matrix * vector expects.
    float[] m =
    [
      matrix.M11, matrix.M12, matrix.M13, matrix.M14,
      matrix.M21, matrix.M22, matrix.M23, matrix.M24,
      matrix.M31, matrix.M32, matrix.M33, matrix.M34,
      matrix.M41, matrix.M42, matrix.M43, matrix.M44,
      ];

    Use();
    GL.UniformMatrix4(u.Location, 1, false, m);
    GL.UseProgram(0);
  }

  /// <summary>
  ///     Gets the uniform associated with the given uniform and its type.
  /// </summary>
  private ShaderUniform GetShaderUniform(Models.Shaders.ShaderUniform uniform)
  {
    // Linear search by name on every set. A uniform the GLSL compiler dropped as unused is not in
    // the list and throws here.
    return Array.Find(mUniforms, u => u.Name == uniform.GetName())
           ?? throw new ArgumentException("Invalid uniform", nameof(uniform));
  }

  /// <summary>
  ///     Compiles the specified shader.
  /// </summary>
  /// <param name="shaderCode">The code for the shader.</param>
  /// <param name="shaderType">The type of shader.</param>
  /// <returns>A handle to the shader.</returns>
  private int CompileShader(string shaderCode, ShaderType shaderType)
  {
    int shaderHandle = GL.CreateShader(shaderType);
    GL.ShaderSource(shaderHandle, shaderCode);
    GL.CompileShader(shaderHandle);

    string infoLogVert = GL.GetShaderInfoLog(shaderHandle);
    // Any non-empty log counts as failure. Deconstruct then releases whatever handles this partly
    // built program already holds.
    if (string.IsNullOrEmpty(infoLogVert)) return shaderHandle;

    GL.DeleteShader(shaderHandle);
    Deconstruct();
    throw new ApplicationException($"Error compiling {shaderType}: {infoLogVert}");
  }

  /// <summary>
  ///     Creates a shader program from the specified vertex and fragment shaders.
  /// </summary>
  /// <param name="vertexShaderHandle">A handle to the shader.</param>
  /// <param name="fragmentShaderHandle">A handle to the shader.</param>
  /// <returns>A handle to the shader.</returns>
  private static int CreateLinkProgram(int vertexShaderHandle, int fragmentShaderHandle)
  {
    int shaderProgramHandle = GL.CreateProgram();
    {
      GL.AttachShader(shaderProgramHandle, vertexShaderHandle);
      GL.AttachShader(shaderProgramHandle, fragmentShaderHandle);
    }
    GL.LinkProgram(shaderProgramHandle);

    // Detaching after link lets the constructor's DeleteShader free the shaders at once, since an
    // attached shader is only flagged for deletion.
    GL.DetachShader(shaderProgramHandle, vertexShaderHandle);
    GL.DetachShader(shaderProgramHandle, fragmentShaderHandle);

    GL.GetProgram(shaderProgramHandle, GetProgramParameterName.LinkStatus, out int linkStatus);
    if (linkStatus == 0)
    {
      string infoLogProgram = GL.GetProgramInfoLog(shaderProgramHandle);
      GL.DeleteProgram(shaderProgramHandle);
      GL.DeleteShader(vertexShaderHandle);
      GL.DeleteShader(fragmentShaderHandle);
      throw new ApplicationException($"Error linking shader program: {infoLogProgram}");
    }

    return shaderProgramHandle;
  }

  /// <summary>
  /// Creates a list of shader uniforms for the specified shader program.
  /// </summary>
  /// <param name="shaderProgramHandle">The handle to the shader program.</param>
  /// <returns>An array of <see cref="ShaderUniform" />.</returns>
  private static ShaderUniform[] CreateUniformList(int shaderProgramHandle)
  {
    // Only active uniforms are counted, so ones removed by the compiler get no entry.
    GL.GetProgram(shaderProgramHandle, GetProgramParameterName.ActiveUniforms, out int numUniforms);

    var uniforms = new ShaderUniform[numUniforms];

    for (int i = 0; i < numUniforms; i++)
    {
      // Names longer than the 256-character buffer are cut. Array uniforms are reported with a
      // "[0]" suffix.
      GL.GetActiveUniform(shaderProgramHandle, i, 256, out int length, out int size, out ActiveUniformType type,
        out string uniformName);
      // The active index i is not the location, so the location is queried by name.
      int location = GL.GetUniformLocation(shaderProgramHandle, uniformName);

      uniforms[i] = new ShaderUniform(uniformName, location, type);
    }

    return uniforms;
  }

  /// <summary>
  ///     Deconstructs the shader program.
  /// </summary>
  internal override void Deconstruct()
  {
    if (mIsDeconstructed)
    {
      return;
    }
    GL.DeleteShader(mVertexShaderHandle);
    GL.DeleteShader(mFragmentShaderHandle);
    // Unbinds first, because a program deleted while current stays alive until it is no longer in
    // use.
    GL.UseProgram(0);
    GL.DeleteProgram(mShaderProgramHandle);
    base.Deconstruct();
  }
}
