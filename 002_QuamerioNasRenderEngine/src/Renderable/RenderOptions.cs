/*
 * Immutable option sets for polygons, line strips and world imagery, all IRenderOptions; every
 * field except Brightness is optional and defaults to null, and WorldImagery.Render accepts only
 * the imagery variant.
 */
using System.Drawing;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Models.Shaders;

namespace Quamerio.Nas.Render.Engine.Renderable;

public record PolygonRenderOptions(
    Color? Color = null,
    Shader? Shader = null,
    Dictionary<ShaderUniform, object>? ShaderUniforms = null,
    double? ZIndex = null) : IRenderOptions;

public record LineStripRenderOptions(
    Color? Color = null,
    double? Thickness = null,
    LineStyle? Style = null,
    double? ZIndex = null,
    RectangleF? Mask = null) : IRenderOptions;

public record WorldImageryRenderOptions(float Brightness, double? ZIndex = null) : IRenderOptions;
