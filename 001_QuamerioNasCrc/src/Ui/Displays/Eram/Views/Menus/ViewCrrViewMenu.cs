/*
 * Builds the CRR view menu: a fixed set of pick areas for opacity, border, line count, font,
 * brightness, list visibility, per-color brightness and color selection, followed by one pick area
 * per CRR group that is rebuilt from the repository each time setup opens. Every pick action
 * changes the shared CrrViewSettings taken from the display settings, and Render copies those
 * settings back into the pick areas before drawing. Brightness and font changes go through
 * RefreshStyles, which writes the current values into the style objects and then asks for a style
 * recalculation. Picking a group sends the selected color to the server hub and recolors that
 * group's label locally.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.CrrGroups;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

/// <summary>
/// The view CRR view menu.
/// </summary>
public class ViewCrrViewMenu : MenuViewBase
{
    /// <summary>
    /// Upper bound for the Lines setting. Render shows this value with a trailing "+", so a setting
    /// of 21 displays as "21+".
    /// </summary>
    public const int MAX_LINES = 21;

    /// <summary>
    /// Name of the settings property that the inherited IncDec helper is told to adjust for the
    /// LINES pick area.
    /// </summary>
    private const string LINES_PROP_NAME = "Lines";

    /// <summary>
    /// Lower bound passed with MAX_LINES to IncDec for the LINES pick area.
    /// </summary>
    private const int MIN_LINES = 3;

    /// <summary>
    /// Group pick areas keyed by group label. OpenSetup rebuilds this map, and SelectGroup uses it
    /// to restyle the label that was picked. Labels must be unique, because Dictionary.Add throws
    /// on a repeated key.
    /// </summary>
    private readonly Dictionary<string, MenuPickArea> mGroupPickAreas = new();

    private readonly ISectorConfigurationManager mSectorConfigurationManager;

    private readonly ICrrGroupRepository mCrrGroupRepository;

    private readonly INetworkClient mNetworkClient;

    private readonly ISessionManager mSessionManager;

    private readonly MenuTogglePickArea mOpaquePickArea;
    private readonly MenuTogglePickArea mBorderPickArea;
    private readonly MenuIncDecPickArea mLinesPickArea;
    private readonly MenuIncDecPickArea mFontPickArea;
    private readonly MenuIncDecPickArea mBrightnessPickArea;
    private readonly MenuTogglePickArea mListPickArea;
    private readonly MenuColorIncDecPickArea mColorBrightnessPickArea;
    private readonly MenuColorSelectionPickAreas mColorPickArea;

    /// <summary>
    /// Index in mRoot.Children where the group pick areas begin. The fixed pick areas added in the
    /// constructor all sit before it.
    /// </summary>
    private readonly int mGroupPickAreasStartIndex;

    /// <summary>
    /// Read again from DisplaySettings on every access, so the pick-action lambdas always act on
    /// the current settings object.
    /// </summary>
    private CrrViewSettings ViewSettings => DisplaySettings.CrrViewSettings;

    /// <summary>
    /// Constructor for the CRR view menu.
    /// </summary>
    public ViewCrrViewMenu(EramDisplayContext displayContext, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager, ISectorConfigurationManager sectorConfigurationManager,
        ICrrGroupRepository crrGroupRepository, INetworkClient networkClient, ISessionManager sessionManager) : base(displayContext, styleManager, MenuType.CrrView,
        styleManager.CrrViewMenuTitleClosePickAreas, styleManager.CrrViewMenuOutlines, styleManager.CrrViewMenuTitleClosePickAreas, styleManager.CrrViewCursorSelectionEmphasis)
    {
        mSectorConfigurationManager = sectorConfigurationManager;
        mCrrGroupRepository = crrGroupRepository;
        mNetworkClient = networkClient;
        mSessionManager = sessionManager;

        mOpaquePickArea = new MenuTogglePickArea("O", "T", mWidth, mStyles.CrrViewMenuOpaquePickAreaOpaque,
            mStyles.CrrViewMenuOpaquePickAreaSemiTransparent, mStyles.CrrViewMenuOutlines, mStyles.CrrViewCursorSelectionEmphasis, true)
        {
            PickAction = _ => { ViewSettings.IsOpaque = !ViewSettings.IsOpaque; }
        };

        mBorderPickArea = new MenuTogglePickArea("BORDER", mWidth, mStyles.CrrViewMenuBorderPickAreaEmphasized, mStyles.CrrViewMenuBorderPickAreaDeemphasized, mStyles.CrrViewMenuOutlines,
            mStyles.CrrViewCursorSelectionEmphasis)
        {
            PickAction = _ => { ViewSettings.ShowBorder = !ViewSettings.ShowBorder; }
        };

        // LINES, BRIGHT and COLOR receive the auto-repeat manager, while FONT and BORDER do not.
        mLinesPickArea = new MenuIncDecPickArea("LINES", mWidth, mStyles.CrrViewMenuMenuLinesFontSizeBrightnessPickArea, mStyles.CrrViewMenuOutlines,
            mStyles.CrrViewCursorSelectionEmphasis, autoRepeatManager)
        {
            PickAction = isEnter => { IncDec(isEnter, ViewSettings, LINES_PROP_NAME, MAX_LINES, MIN_LINES); }
        };

        // RefreshStyles is passed as the callback so that a new font size reaches the styles.
        mFontPickArea = new MenuIncDecPickArea("FONT", mWidth, mStyles.CrrViewMenuMenuLinesFontSizeBrightnessPickArea, mStyles.CrrViewMenuOutlines,
            mStyles.CrrViewCursorSelectionEmphasis)
        {
            PickAction = isEnter => { IncDecFont(isEnter, ViewSettings, RefreshStyles); }
        };

        mBrightnessPickArea = new MenuIncDecPickArea("BRIGHT", mWidth, mStyles.CrrViewMenuMenuLinesFontSizeBrightnessPickArea, mStyles.CrrViewMenuOutlines,
            mStyles.CrrViewCursorSelectionEmphasis, autoRepeatManager)
        {
            PickAction = isEnter => { IncDecBrightness(isEnter, ViewSettings, RefreshStyles); }
        };

        mListPickArea = new MenuTogglePickArea("LIST", mWidth, mStyles.CrrViewMenuListPickAreaEmphasized, mStyles.CrrViewMenuListPickAreaDeemphasized, mStyles.CrrViewMenuOutlines,
            mStyles.CrrViewCursorSelectionEmphasis)
        {
            PickAction = _ => { ViewSettings.ViewList = !ViewSettings.ViewList; }
        };

        // Adjusts the brightness of whichever color is currently selected, not of one fixed color.
        mColorBrightnessPickArea = new MenuColorIncDecPickArea("COLOR", mWidth, mStyles.CrrViewMenuGroupLabel, mStyles.CrrViewMenuOutlines, mStyles.CrrViewCursorSelectionEmphasis,
            autoRepeatManager)
        {
            PickAction = isEnter => { IncDecColorBrightness(isEnter); }
        };

        // Picking a color swatch stores the color both in the view settings and in the sector
        // configuration. See SetSelectedColor.
        mColorPickArea = new MenuColorSelectionPickAreas(mWidth, mStyles.CrrViewMenuRangeColorPickAreaGreen,
            mStyles.CrrViewMenuRangeColorPickAreaCoral, mStyles.CrrViewMenuRangeColorPickAreaWhite, mStyles.CrrViewMenuRangeColorPickAreaYellow,
            mStyles.CrrViewMenuRangeColorPickAreaEmphasisGreen, mStyles.CrrViewMenuRangeColorPickAreaEmphasisCoral, mStyles.CrrViewMenuRangeColorPickAreaEmphasisWhite,
            mStyles.CrrViewMenuRangeColorPickAreaEmphasisYellow, mStyles.CrrViewMenuOutlines, mStyles.CrrViewCursorSelectionEmphasis, color => { SetSelectedColor(color); });

        // Add order sets the child order. The group pick areas must come after all of these,
        // because mGroupPickAreasStartIndex depends on it.
        mRoot.Children.Add(mOpaquePickArea);
        mRoot.Children.Add(mBorderPickArea);
        mRoot.Children.Add(mLinesPickArea);
        mRoot.Children.Add(mFontPickArea);
        mRoot.Children.Add(mBrightnessPickArea);
        mRoot.Children.Add(mListPickArea);
        mRoot.Children.Add(mColorBrightnessPickArea);
        mRoot.Children.Add(mColorPickArea);

        // Captured after the fixed children are added, so OpenSetup can remove only the group pick
        // areas.
        mGroupPickAreasStartIndex = mRoot.Children.Count;

        // Applies the stored brightness and font values to the styles before the first render.
        RefreshStyles();
    }

    /// <inheritdoc />
    public override void OpenSetup()
    {
        // Rebuilt from scratch on each open, so groups added to or removed from the repository
        // since the last open show up correctly.
        mGroupPickAreas.Clear();

        foreach (EramCrrGroupDto group in mCrrGroupRepository.GetAll())
        {
            // Each label starts in the style for the group's own color.
            MenuPickArea groupPickArea = new(group.Label, mWidth, mStyles.CrrViewMenuGroupLabel(group.Color), mStyles.CrrViewMenuOutlines, mStyles.CrrViewCursorSelectionEmphasis)
            {
                PickAction = _ => { SelectGroup(group.Label); }
            };

            mGroupPickAreas.Add(group.Label, groupPickArea);
        }

        // Removes everything from the start index to the end, which is the group pick areas from
        // the previous open. For example, with a start index of 8 and 11 children, this is
        // RemoveRange(8, 3).
        mRoot.Children.RemoveRange(mGroupPickAreasStartIndex, mRoot.Children.Count - mGroupPickAreasStartIndex);
        // Group pick areas are appended in the dictionary's value enumeration order.
        mRoot.Children.AddRange(mGroupPickAreas.Values);
    }

    /// <inheritdoc />
    public override void Render()
    {
        // While the menu is hidden, the pick areas are not synced and nothing is drawn.
        if (!IsVisible)
        {
            return;
        }

        mOpaquePickArea.SetIsActive(ViewSettings.IsOpaque);
        mBorderPickArea.SetIsActive(ViewSettings.ShowBorder);
        mLinesPickArea.SetValue(ViewSettings.Lines == MAX_LINES ? $"{MAX_LINES}+" : ViewSettings.Lines.ToString());
        mFontPickArea.SetValue(ViewSettings.FontSize);
        mBrightnessPickArea.SetValue(ViewSettings.Brightness);
        mListPickArea.SetIsActive(ViewSettings.ViewList);
        mColorBrightnessPickArea.SetSelectedColor(ViewSettings.SelectedColor);
        // Indexes ColorBrightness by the selected color, so the map must hold an entry for that
        // color.
        mColorBrightnessPickArea.SetValue(ViewSettings.ColorBrightness[ViewSettings.SelectedColor]);
        mColorPickArea.SetSelectedColor(ViewSettings.SelectedColor);
        base.Render();
    }

    /// <summary>
    /// Steps the selected color's brightness by BRIGHTNESS_STEP_SIZE between MIN_BRIGHTNESS and
    /// MAX_BRIGHTNESS. At either bound it shows an invalid cursor and cancels auto-repeat, so a
    /// held button stops instead of repeating the rejection.
    /// </summary>
    private void IncDecColorBrightness(bool increment)
    {
        int brightness = ViewSettings.ColorBrightness[ViewSettings.SelectedColor];

        if (increment)
        {
            // Uses >=, so a value already at or past the maximum is rejected.
            if (brightness >= MAX_BRIGHTNESS)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidEnter), EventScope);
                // Published without EventScope, unlike the cursor request.
                EventBus.Publish(this, AutoRepeatCanceled.Instance);
                return;
            }

            ViewSettings.ColorBrightness[ViewSettings.SelectedColor] = brightness + BRIGHTNESS_STEP_SIZE;
        }
        else
        {
            if (brightness <= MIN_BRIGHTNESS)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelect), EventScope);
                EventBus.Publish(this, AutoRepeatCanceled.Instance);
                return;
            }

            ViewSettings.ColorBrightness[ViewSettings.SelectedColor] = brightness - BRIGHTNESS_STEP_SIZE;
        }

        // Reached only when the value changed, so the styles pick up the new per-color brightness.
        RefreshStyles();
    }

    private void SelectGroup(string label)
    {
        // Observers, and sessions without an active server session, cannot recolor groups. They
        // get an invalid-selection cursor and nothing else changes.
        if (mSessionManager.CurrentSession.IsObserver || !mSessionManager.CurrentSession.IsServerSessionActive)
        {
            EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);
            return;
        }

        // The label is restyled locally right after the hub call, without waiting for anything to
        // come back.
        mNetworkClient.Hub.SetEramCrrGroupColor(label, ViewSettings.SelectedColor);
        mGroupPickAreas[label].SetStyle(mStyles.CrrViewMenuGroupLabel(ViewSettings.SelectedColor));
    }

    /// <summary>
    /// Keeps the view settings and the sector configuration manager on the same selected color.
    /// </summary>
    private void SetSelectedColor(CrrColor color)
    {
        ViewSettings.SelectedColor = color;
        mSectorConfigurationManager.SetSelectedCrrColor(color);
    }

    /// <summary>
    /// We must re-assign each of the styles in this view with their new brightness values in order to correctly render cursor pick area emphasis.
    /// We also need to re-assign the font size parameter to these styles, otherwise they will use the default size.
    /// </summary>
    private void RefreshStyles()
    {
        // These styles follow the single overall view brightness.
        mStyles.CrrViewMenuTitleSuppressionPickAreaOpaque.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CrrViewMenuTitleSuppressionPickAreaTransparent.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CrrViewFlightEntry.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CrrViewScrollBarsEmphasized.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CrrViewScrollBarsDeemphasized.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CrrViewMenuRangeColorPickAreaGreen.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CrrViewMenuRangeColorPickAreaCoral.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CrrViewMenuRangeColorPickAreaWhite.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CrrViewMenuRangeColorPickAreaYellow.DerivedBrightness = ViewSettings.Brightness;

        // FDB/RDB CRR field styles take the per-color brightness but keep their own font size.
        SetAllColorStyles(mStyles.FdbRdbCrrField, ViewSettings.ColorBrightness);
        SetAllColorStyles(mStyles.FdbWithEmphasisRdbCrrField, ViewSettings.ColorBrightness);

        // These styles take both the per-color brightness and the view's font size.
        SetAllColorStyles(mStyles.CrrViewSdlgHeader, ViewSettings.ColorBrightness, fontSize: ViewSettings.FontSize);
        SetAllColorStyles(mStyles.CrrViewSdlgPanelLabel, ViewSettings.ColorBrightness, fontSize: ViewSettings.FontSize);
        SetAllColorStyles(mStyles.SdlgLabelOnDisplay, ViewSettings.ColorBrightness, fontSize: ViewSettings.FontSize);
        SetAllColorStyles(mStyles.CrrViewMenuColorPickArea, ViewSettings.ColorBrightness, fontSize: ViewSettings.FontSize);
        SetAllColorStyles(mStyles.CrrViewMenuGroupLabel, ViewSettings.ColorBrightness, fontSize: ViewSettings.FontSize);
        // The per-color map goes in as background brightness with a null foreground map, so only
        // background brightness and font size change for this style family.
        SetAllColorStyles(mStyles.CrrViewSdlgHeaderWithSelectionEmphasis, null, ViewSettings.ColorBrightness, ViewSettings.FontSize);

        // The selection-emphasis flight entry takes the overall brightness as its background
        // brightness.
        mStyles.CrrViewFlightEntryWithSelectionEmphasis.DerivedBackgroundBrightness = ViewSettings.Brightness;

        mStyles.CrrViewFlightEntry.DerivedFontSize = ViewSettings.FontSize;
        mStyles.CrrViewFlightEntryWithSelectionEmphasis.DerivedFontSize = ViewSettings.FontSize;

        // Published last, so the recalculation sees every assignment above.
        EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
    }

    /// <summary>
    /// Applies settings to the style returned for every CrrColor value. Each null argument leaves
    /// its property untouched. A non-null dictionary must contain every enum member, or its indexer
    /// throws KeyNotFoundException.
    /// </summary>
    private static void SetAllColorStyles(Func<CrrColor, Style> styleFunction, Dictionary<CrrColor, int>? brightnessSettings = null, Dictionary<CrrColor, int>? backgroundBrightnessSettings = null,
        int? fontSize = null)
    {
        foreach (CrrColor color in Enum.GetValues(typeof(CrrColor)))
        {
            Style style = styleFunction(color);

            if (brightnessSettings != null)
            {
                style.DerivedBrightness = brightnessSettings[color];
            }

            if (backgroundBrightnessSettings != null)
            {
                style.DerivedBackgroundBrightness = backgroundBrightnessSettings[color];
            }

            if (fontSize.HasValue)
            {
                style.DerivedFontSize = fontSize.Value;
            }
        }
    }
}
