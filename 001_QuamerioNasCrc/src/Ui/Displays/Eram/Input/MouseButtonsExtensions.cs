/*
 * Treats a left or middle press as one case; combined flags such as Left|Middle equal neither
 * value and return false.
 */
using System.Windows.Forms;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

internal static class MouseButtonsExtensions
{
  public static bool IsTbpOrTbe(this MouseButtons button)
  {
    return button == MouseButtons.Left || button == MouseButtons.Middle;
  }
}
