/*
 * Internal choice between two ways of measuring range: FullHorizontal or CenterToClosestEdge.
 */
namespace Quamerio.Nas.Render.Engine;

internal enum RangeMeasurement
{
    FullHorizontal,
    CenterToClosestEdge
}
