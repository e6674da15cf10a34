/*
 * Declares the user32 GetAsyncKeyState import and the virtual-key codes for the two extra mouse
 * buttons.
 */
using System.Runtime.InteropServices;

namespace Quamerio.Nas.Crc.Utils;

internal static class NativeMethods
{
  internal const int VK_XBUTTON1 = 0x5;
  internal const int VK_XBUTTON2 = 0x6;

  [DllImport("user32.dll")]
  internal static extern short GetAsyncKeyState(int vKey);
}
