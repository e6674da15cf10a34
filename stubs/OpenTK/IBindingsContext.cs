// Stands in for OpenTK's IBindingsContext (OpenTK 4): where the GL entry points are looked up.
namespace OpenTK;

public interface IBindingsContext
{
    IntPtr GetProcAddress(string procName);
}
