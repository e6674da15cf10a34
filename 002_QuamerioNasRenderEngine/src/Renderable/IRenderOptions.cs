namespace Quamerio.Nas.Render.Engine.Renderable;

/// <summary>
/// The base interface for Options for how a Renderable should be drawn.
/// </summary>
public interface IRenderOptions
{
    /// <summary>
    /// Gets the zIndex for the Renderable.
    /// </summary>
    /// <value> The zIndex property represents what depth value should be assigned to the
    /// renderable instance.  A <see langword="null"/> value indicates that no specific depth value should be assigned, in which case
    /// the order of rendering is determined by the default shader ordering on the layer
    /// that the renderable is associated with. </value>
    /// <remarks> In OpenGL, lines can only have a depth value between 0 and 1.  In most cases, it's probably
    /// sufficient to use the default shader ordering for a layer. </remarks>
    double? ZIndex { get; }
}
