namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

/// <summary>
/// Represents a static color that may be used in a variety of circumstances, subject to button shading.
/// </summary>
public enum EramColor
{
    /// <summary>
    /// Named colours. Several come in base, System, or other special-use versions, such as Red,
    /// OutageRed and SystemRed, so that each use can be coloured separately.
    /// </summary>
    White,

    SystemWhite,

    Gray,

    UserEntryShadingGray,

    LightGray,

    PendingDeleteLightGray,

    Black,

    Yellow,

    OldYellow,

    SystemYellow,
    
    Red,

    OutageRed,
    
    SystemRed,
    
    Green,

    IncDecGreen,
    
    SystemGreen,
    
    DarkBlue,
    
    NexradBlue,
    
    Blue,
    
    Coral,
    
    BurntCoral,
    
    SystemCoral,
    
    Teal,
    
    NexradCyan,
    
    Cyan,

    Gold,

    BrightGold,

    BrightCoral,
    
    Orange,

    SsaOrange,

    DarkGray,
}
