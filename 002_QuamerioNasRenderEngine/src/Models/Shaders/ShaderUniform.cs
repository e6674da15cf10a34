namespace Quamerio.Nas.Render.Engine.Models.Shaders;

/// <summary>
/// Known Uniforms for all of the shaders
/// </summary>
public enum ShaderUniform
{
    /// <summary>
    /// Uniform for passing a color (4 float values: R, G, B, A).
    /// </summary>
    Color,

    /// <summary>
    /// Uniform for passing a border color.
    /// </summary>
    BorderColor,

    /// <summary>
    /// Uniform for the brightness value (1 float).
    /// </summary>
    Brightness,

    /// <summary>
    /// Uniform for specifying the inverse projection matrix
    /// </summary>
    Projection,

    /// <summary>
    /// Uniform for specifying the model matrix
    /// </summary>
    Model,

    /// <summary>
    /// Uniform for passing a stipple pattern (a 16 bit value) to represent in-process dottedness patterns of the line
    /// and allow them to all be grouped in the same draw call.
    /// </summary>
    StipplePattern,

    /// <summary>
    /// Uniform for holding the stipple factor that the shader should apply.  This is used by the OpenGL shader to
    /// determine how many pixels of the line it's in the process of drawing and therefore can skip once the length
    /// of the stipple has been surpassed.
    /// </summary>
    /// <remarks>as each line is processed by the GPU, it is given a tightly packed bit array of the pixels to add or
    /// skip.  These bits are read starting at the least significant bit being the first pixel in the line.  Since the
    /// GPU can process lines in any order, this means we'd have to tightly pack these bit values from the line's start
    /// point (p) to its end point (q).  When can we skip bits?  When bits are lower than p an higher than q.  this
    /// requires the shader to know how many pixels it's written and therefore how many bits to skip as it progresses
    /// through the pixel stipple pattern.</remarks>
    StippleFactor,

    /// <summary>
    /// Uniform for holding the pattern length.  This is used in the Lines shader.  The uniform describes how many
    /// pixels long the <see cref="StipplePattern" /> shader value is.
    /// </summary>
    PatternLength,

    /// <summary>
    /// Uniform for passing the center of a circle to a shader
    /// </summary>
    Center,

    /// <summary>
    /// Uniform for passing the inner radius value to a shader
    /// </summary>
    InnerRadius,

    /// <summary>
    /// Uniform for passing the outer radius value to a shader
    /// </summary>
    OuterRadius,

    /// <summary>
    /// Uniform for passing the radius of a circle to a shader
    /// </summary>
    Radius,

    /// <summary>
    /// Uniform for passing an offset of the checkered pattern to a shader
    /// </summary>
    Offset,

    /// <summary>
    /// Uniform for passing the width of the checkers to a shader
    /// </summary>
    CheckerWidth,

    /// <summary>
    /// Uniform for passing a one-dimensional scale value that is simply multiplied against the incoming texture coordinates.
    /// </summary>
    TileScale,

    /// <summary>
    /// Uniform for passing a contrast color into a shader.
    /// </summary>
    ContrastColor,

    /// <summary>
    /// Uniform for the phase, in pixels, of the diagonal stripes of the SaabSaid temporary area shader.
    /// </summary>
    LeadingEdge,

    /// <summary>
    /// Uniform for the rotation, in degrees, of the cross hatching of the ASDE-X temporary area shader.
    /// </summary>
    Cross3Rotation,
}
