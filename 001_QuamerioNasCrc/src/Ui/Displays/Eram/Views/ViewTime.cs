/*
 * Shows a movable box with the current UTC time formatted "HHmm ss"; 14:05:09 UTC shows as "1405
 * 09". The text is rebuilt from the clock on every Render. Position, opacity and border come from
 * TimeViewSettings, and opacity picks both the draw precedence and the pick precedence, so
 * hit-testing matches the layer the view is drawn on. The view hides at declutter level 3 and
 * above. A left click inside its bounds starts a move through the base class, and a middle click
 * requests the time view menu.
 */
using System;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class ViewTime : MovableViewBase
{
    private const int BORDER_WIDTH = 1;
    
    private readonly Text mTimeText;

    #region Abstract parameters
    
    protected override AnchoredLocation Location
    {
        get => ViewSettings.Location;
        set => ViewSettings.Location = value;
    }
    
    /// <summary>
    /// Levels 0 to 2 show the view; 3 or higher hides it.
    /// </summary>
    protected override bool IsVisible => DisplaySettings.DeclutterLevel < 3;
    protected override DisplayPrecedenceManager.DisplayPrecedence DisplayPrecedence =>
        ViewSettings.IsOpaque ? DisplayPrecedenceManager.DisplayPrecedence.OpaqueTimeView : DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentTimeView;
    protected override PickPrecedenceManager.PickPrecedence PickPrecedence => ViewSettings.IsOpaque
        ? PickPrecedenceManager.PickPrecedence.OpaqueTimeView
        : PickPrecedenceManager.PickPrecedence.SemiTransparentTimeView;
    
    #endregion

    /// <summary>
    /// Read from the display settings on every access, so changes apply from the next Render.
    /// </summary>
    private TimeViewSettings ViewSettings => DisplaySettings.TimeViewSettings;
    
    public ViewTime(EramDisplayContext displayContext, ISoundManager soundManager, IStyleManager styleManager) : base(
        styleManager.TimeViewMoveOutline, displayContext, soundManager, styleManager, new Column())
    {
        mRoot.Style = mStyles.TimeViewBody;
        // The border is created without a style; Render sets or clears that style every frame
        // according to ShowBorder.
        mRoot.Border = new Border(BORDER_WIDTH, null, null);
        
        // Stays empty until the first Render sets the time.
        mTimeText = new Text("", mStyles.TimeViewBody)
        {
            Padding = new Padding(0.5, 0.5, 0.5, 0.5, mStyles.TimeViewBody)
        };
        mRoot.Children.Add(mTimeText);
    }

    public override void Render()
    {
        if (!IsVisible)
            return;
        
        // Because the format includes seconds, the text changes every second.
        mTimeText.SetText(DateTime.UtcNow.ToString("HHmm ss"), mStyles.TimeViewBody);
        mRoot.Border!.Style = ViewSettings.ShowBorder ? mStyles.TimeViewBorder : null;
        
        base.Render();
    }
    
    public override bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        // While a move is under way, every click goes to the base class first, regardless of
        // visibility or precedence.
        if (mIsMoving)
            return base.HandleMouseDown(e, precedence, id);
        
        if (!IsVisible) 
            return false;

        // Only the precedence that matches the current opacity is accepted.
        if (precedence != PickPrecedence)
        {
            return false;
        }
        
        if (!mViewBoundingBox.Contains(e.Location)) 
            return false;
        
        if (e.Button == MouseButton.Left)
        {
            StartMove();
            return true;
        }
        
        if (e.Button == MouseButton.Middle)
        {
            // The menu request carries the root element and is published in this display's event
            // scope.
            EventBus.Publish(this, new MenuRequested(MenuType.TimeView, mRoot), EventScope);
        }
        
        // Other buttons inside the box are consumed without any action; a right click, for
        // example, returns true.
        return true;
    }
}
