/*
 * Each render walks the active map group's ids in group order and skips empty slots. Ids without
 * an entry in the display's video maps are dropped, and in Current mode so are unselected ones.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

/// <summary>
/// Lists the maps of the active map group (Geo) or the selected maps (Current); selected maps are
/// marked with '>'.
/// </summary>
public class SystemListVideoMaps : SystemList, IDisplayElement
{
    public SystemListVideoMaps(StarsDisplayContext displayContext) : base(displayContext)
    {
    }

    public void Render()
    {
        if (!CurrentPrefSet.VisibleLists.IsSet(SystemListTypes.VideoMaps))
        {
            return;
        }

        bool currentOnly = CurrentPrefSet.SelectedVideoMapListType == VideoMapListType.Current;
        mTitle = currentOnly ? "MAPS" : "GEOGRAPHIC MAPS";
        mLines.Clear();

        foreach (int id in mDisplayContext.ActiveMapGroup.MapIds.Where(i => i.HasValue).Select(i => i!.Value))
        {
            bool selected = CurrentPrefSet.SelectedVideoMapIds.Contains(id);
            // Since && binds tighter than ||, an unselected map is skipped only in Current mode,
            // while an id missing from VideoMaps is skipped in both modes.
            if (currentOnly && !selected || !mDisplayContext.VideoMaps.TryGetValue(id, out var map))
            {
                continue;
            }

            // The marker takes one column and the id is right-aligned in three, e.g. "> 12"
            // followed by the short name.
            mLines.Add($"{(selected ? ">" : " ")}{id,3} {map.ShortName}");
        }

        mBrightness = CurrentPrefSet.BrightnessLst;
        Render(CurrentPrefSet.VideoMapListLocation);
    }
}
