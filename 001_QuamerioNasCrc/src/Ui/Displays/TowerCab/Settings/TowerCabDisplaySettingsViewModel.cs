using System.Drawing;
using CommunityToolkit.Mvvm.ComponentModel;
using Quamerio.Nas.Crc.Ui.ViewModels;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;

/// <summary>
/// View model for tower cab display settings.
/// </summary>
public partial class TowerCabDisplaySettingsViewModel : ObservableObject
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TowerCabDisplaySettingsViewModel"/> class.
    /// </summary>
    /// <param name="settings">Global settings.</param>
    public TowerCabDisplaySettingsViewModel(TowerCabDisplaySettings settings)
    {
        // Just mirror local settings
        CallsignDisplay = settings.CallsignDisplay;
        // Each value is read once, when the view model is built. These assignments go through the
        // generated properties and raise PropertyChanged, but nothing has subscribed yet. Later
        // edits to these properties change only this view model and are not written back to the
        // settings object here. No property depends on another, so the order of these assignments
        // does not matter.
        ShowDataBlocks = settings.ShowDataBlocks;
        DataBlockFontSize = settings.DataBlockFontSize;
        ShowTypeCodeAndAltitude = settings.ShowTypeCodeAndAltitude;
        StatusTextAtTop = settings.StatusTextAtTop;
        ShowStatusText = settings.ShowStatusText;
        StatusTextFontSize = settings.StatusTextFontSize;
        ShowFullMetar = settings.ShowFullMetar;
        // ShowBackgroundImage, ShowHighResBackgroundImage and ShowAirportDiagram are copied as
        // independent flags. Nothing here keeps them consistent with each other.
        ShowBackgroundImage = settings.ShowBackgroundImage;
        ShowHighResBackgroundImage = settings.ShowHighResBackgroundImage;
        ShowAirportDiagram = settings.ShowAirportDiagram;
        // Brightness and both font sizes are copied as given, with no clamping or range check. An
        // out-of-range stored value reaches the view unchanged.
        BackgroundImageBrightness = settings.BackgroundImageBrightness;
        DisableMousePanZoom = settings.DisableMousePanZoom;
        ZoomToCursor = settings.ZoomToCursor;

        // System.Drawing.Color is a value type, so each color is copied. Assigning a new color to
        // one of these properties never changes the color held by the settings object.
        BackgroundColor = settings.BackgroundColor;
        DataBlockColor = settings.DataBlockColor;
        AircraftColor = settings.AircraftColor;
        StatusTextColor = settings.StatusTextColor;
    }

    /// <summary>
    /// Gets the callsign display types.
    /// </summary>
    public static Dictionary<CallsignDisplay, string> CallsignDisplayTypes { get; } = EnumHelper.GetEnumDescriptions<CallsignDisplay>();

    /// <summary>
    /// Gets or sets the callsign display mode.
    /// </summary>
    [ObservableProperty]
    private CallsignDisplay callsignDisplay;

    /// <summary>
    /// Gets or sets a value indicating whether to show data blocks.
    /// </summary>
    [ObservableProperty]
    private bool showDataBlocks;

    /// <summary>
    /// Gets or sets the data block font size.
    /// </summary>
    [ObservableProperty]
    private int dataBlockFontSize;

    /// <summary>
    /// Gets or sets a value indicating whether to show the cleared type code and altitude on the data block.
    /// </summary>
    [ObservableProperty]
    private bool showTypeCodeAndAltitude;

    /// <summary>
    /// Gets or sets a value indicating whether to position the status text at the top.
    /// </summary>
    [ObservableProperty]
    private bool statusTextAtTop;

    /// <summary>
    /// Gets or sets a value indicating whether to show status text.
    /// </summary>
    [ObservableProperty]
    private bool showStatusText;

    /// <summary>
    /// Gets or sets the status text font size.
    /// </summary>
    [ObservableProperty]
    private int statusTextFontSize;

    /// <summary>
    /// Gets or sets a value indicating whether to show full metars.
    /// </summary>
    [ObservableProperty]
    private bool showFullMetar;

    /// <summary>
    /// Gets or sets a value indicating whether to show the background image.
    /// </summary>
    [ObservableProperty]
    private bool showBackgroundImage;

    /// <summary>
    /// Gets or sets a value indicating whether to show the high resolution background image.
    /// </summary>
    [ObservableProperty]
    private bool showHighResBackgroundImage;

    /// <summary>
    /// Gets or sets a value indicating whether to show the airport diagram.
    /// </summary>
    [ObservableProperty]
    private bool showAirportDiagram;

    /// <summary>
    /// Gets or sets the background image brightness.
    /// </summary>
    [ObservableProperty]
    private int backgroundImageBrightness;

    /// <summary>
    /// Gets or sets the background color.
    /// </summary>
    [ObservableProperty]
    private Color backgroundColor;

    /// <summary>
    /// Gets or sets the data block color.
    /// </summary>
    [ObservableProperty]
    private Color dataBlockColor;

    /// <summary>
    /// Gets or sets the aircraft color.
    /// </summary>
    [ObservableProperty]
    private Color aircraftColor;

    /// <summary>
    /// Gets or sets the status text color.
    /// </summary>
    [ObservableProperty]
    private Color statusTextColor;

    /// <summary>
    /// Gets or sets a value indicating whether to disable mouse pan/zoom.
    /// </summary>
    [ObservableProperty]
    private bool disableMousePanZoom;

    /// <summary>
    /// Gets or sets a value indicating whether to zoom to the cursor.
    /// </summary>
    [ObservableProperty]
    private bool zoomToCursor;
}
