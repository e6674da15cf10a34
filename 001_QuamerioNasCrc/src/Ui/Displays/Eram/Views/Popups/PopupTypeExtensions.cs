/*
 * Maps each popup type to its label text, its width and the three styles it is drawn with. GetText
 * and GetWidth fall back to a default for any type they do not name, while GetStyles throws for
 * any type outside its five cases.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Popups
{
    public static class PopupTypeExtensions
    {
        /// <summary>
        /// Reads only parameters[0], so an empty parameter array throws IndexOutOfRangeException.
        /// Extra parameters are ignored. For example, DeleteAllFlightsInCrrGroup with "ABC" yields
        /// "DELETE ALL ABC", and any other type with "ABC" yields "DELETE ABC".
        /// </summary>
        public static string GetText(this PopupType type, params string[] parameters) => type switch
        {
            PopupType.DeleteAllFlightsInCrrGroup => $"DELETE ALL {parameters[0]}",
            _ => $"DELETE {parameters[0]}"
        };

        /// <summary>
        /// Returns a fixed width per type that does not depend on the parameter text later passed
        /// to GetText. DeleteCrrFlightEntry gets 15, DeleteAllFlightsInCrrGroup gets 17, and every
        /// other type gets 13.
        /// </summary>
        public static int GetWidth(this PopupType type) => type switch
        {
            PopupType.DeleteCrrFlightEntry => 15,
            PopupType.DeleteAllFlightsInCrrGroup => 17,
            _ => 13
        };

        /// <summary>
        /// Every case assigns all three out parameters, as C# requires before a normal return. The
        /// three CRR popup types share the same cursor emphasis style.
        /// </summary>
        public static void GetStyles(this PopupType type, IStyleManager styles, out Style bodyStyle, out Style outlineStyle, out Style cursorEmphasisStyle)
        {
            switch (type)
            {
                case PopupType.DeleteCrrFlightEntry:
                    bodyStyle = styles.CrrViewDeleteEntryPopup;
                    outlineStyle = styles.CrrViewDeleteEntryPopupOutline;
                    cursorEmphasisStyle = styles.CrrViewCursorSelectionEmphasis;
                    break;
                case PopupType.DeleteCrrGroup:
                    bodyStyle = styles.CrrViewDeleteGroupPopup;
                    outlineStyle = styles.CrrViewDeleteGroupPopupOutline;
                    cursorEmphasisStyle = styles.CrrViewCursorSelectionEmphasis;
                    break;
                case PopupType.DeleteAllFlightsInCrrGroup:
                    bodyStyle = styles.CrrViewDeleteAllPopup;
                    outlineStyle = styles.CrrViewDeleteAllPopupOutline;
                    cursorEmphasisStyle = styles.CrrViewCursorSelectionEmphasis;
                    break;
                case PopupType.DeleteAltimeterSetting:
                    bodyStyle = styles.AltimeterSettingsViewPopupDelete;
                    outlineStyle = styles.AltimeterSettingsViewPopupDeleteOutline;
                    cursorEmphasisStyle = styles.AltimeterSettingsViewCursorSelection;
                    break;
                case PopupType.DeleteWeatherStationReport:
                    bodyStyle = styles.WeatherStationReportViewPopUpDelete;
                    outlineStyle = styles.WeatherStationReportViewPopUpDeleteOutline;
                    cursorEmphasisStyle = styles.WeatherStationReportViewCursorEmphasis;
                    break;
                default:
                    // This includes any type that GetText and GetWidth accept through their
                    // defaults.
                    throw new ApplicationException("Invalid popup type");
            }
        }
    }
}
