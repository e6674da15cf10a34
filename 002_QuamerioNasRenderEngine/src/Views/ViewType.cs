namespace Quamerio.Nas.Render.Engine.Views;

/// <summary>Describes what transformations are applied on the screen within the draw stack</summary>
internal enum ViewType
{
    /// <summary>The screen view's vertices are left in device normalized coordinates.
    /// Events in this view will have no transforms applied.</summary>
    Screen,

    /// <summary>
    /// The main screen view's vertices are transformed into world coordinates.
    /// </summary>
    MainScreen,

    /// <summary>The world view's vertices are transformed into world coordinates and the view veritces are transformed with an
    /// aspect ratio that locks the dimensional aspect ratio of the triangles.  This means that text within this view will
    /// not be skewed as it grows and shrinks, however text will rotate as the view is moved.</summary>
    World
}
