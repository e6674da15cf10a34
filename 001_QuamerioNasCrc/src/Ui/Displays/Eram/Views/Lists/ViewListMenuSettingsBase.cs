/*
 * Serializable settings for a list view: opacity, a border flag, visibility, and a location that
 * defaults to point (20, 110) anchored top-left. A visibility change notifies a single callback
 * that JSON serialization skips.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Newtonsoft.Json;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public abstract class ViewListMenuSettingsBase : ViewMenuSettingsBase
{
    private bool mIsVisible = false;

    public bool IsOpaque { get; set; }

    public override AnchoredLocation Location { get; set; } = new(new Point(20, 110), Anchor.TopLeft);

    public bool ShowBorder { get; set; } = true;

    public bool IsVisible
    {
        get => mIsVisible;
        set
        {
            // The callback fires only on an actual change, so assigning the current value does
            // nothing.
            if (value != mIsVisible)
            {
                mIsVisible = value;
                OnIsVisibleChanged?.Invoke(mIsVisible);
            }
        }
    }

    [JsonIgnore]
    [SuppressMessage("Major Code Smell", "S1104:Fields should not have public accessibility")]
    public Action<bool> OnIsVisibleChanged { get; set; }
}
