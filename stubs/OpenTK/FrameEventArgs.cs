// Stands in for OpenTK 4's OpenTK.Windowing.Common.FrameEventArgs, the argument of a frame callback.
namespace OpenTK.Windowing.Common;

public readonly struct FrameEventArgs
{
}
