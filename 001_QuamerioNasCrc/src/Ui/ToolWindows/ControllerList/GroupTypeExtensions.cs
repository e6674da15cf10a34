/*
 * Maps GroupType values to display names and to whether the group shows a handoff ID.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;

public static class GroupTypeExtensions {
  public static string Name(this GroupType groupType) {
    // Any value besides these three throws.
    return groupType switch {
      GroupType.Other => "Other",
      GroupType.Atis => "ATIS",
      GroupType.Observers => "Observers",
      _ => throw new ApplicationException($"Unsupported type: {groupType}")
    };
  }

  public static bool DisplaysHandoffId(this GroupType groupType) {
    // Only Atis and Observers hide it, and unlisted values show it.
    return groupType switch {
      GroupType.Atis => false,
      GroupType.Observers => false,
      _ => true
    };
  }
}
