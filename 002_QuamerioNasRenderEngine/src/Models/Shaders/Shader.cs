namespace Quamerio.Nas.Render.Engine.Models.Shaders;

/// <summary>
/// List of shaders containing their instances and enum descriptions
/// </summary>
public enum Shader
{
    /// <summary>
    /// Shader for rendering the ASDEX TempArea
    /// </summary>
    AsdexTempArea,

    /// <summary>
    /// Shader for drawing SaabSaid temporary positions
    /// </summary>
    SaabSaidTempArea,

    /// <summary>
    /// Shader for rendering basic untextured shapes
    /// </summary>
    Circle,

    /// <summary>
    /// Shader for rendering text.
    /// </summary>
    Font,

    /// <summary>
    /// Shader for rendering to and from intermediate framebuffer textures.
    /// </summary>
    FrameBuffer,

    /// <summary>
    /// Shader for rendering geometric shapes defined by a list of points.
    /// </summary>
    Line,

    /// <summary>
    /// Shader for rendering a single, solid color in the NDC space.  Used for the background entities in the absence of
    /// a shader on those entities.
    /// </summary>
    SolidColor,

    /// <summary>
    /// Shader for rendering a checkered pattern in NDC space.  Useful for identifying areas during debugging.
    /// </summary>
    Checkered,

    /// <summary>
    /// Shader for rendering textures in NDC space.
    /// </summary>
    Textured,

    /// <summary>
    /// Shader for rendering a texture in world space.
    /// </summary>
    TiledTextured,

    /// <summary>
    /// Shader for framebuffers to apply a vignette on top of everything else.
    /// </summary>
    Vignette,
}
