/*
 * Draws a hidden-by-default column with two bordered pick areas, an up triangle above a down
 * triangle, and turns mouse presses on them into repeated scroll requests. Each Calculate pass
 * reads the scroll manager to decide whether the column shows and whether each area uses the
 * emphasized or deemphasized style. Mouse moves only reach an area whose direction is enabled,
 * except in the StartInput pass. Presses start auto repeat through the auto repeat manager. That
 * manager keeps calling the scroll manager's Scroll method.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;
using Text = Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public class ScrollPickAreas : Column
{
    /// <summary>
    /// BORDER_WIDTH, MARGIN_WIDTH and FONT_SIZE are small pixel or scale values that size the
    /// borders, the outer margin and gap, and both triangles.
    /// </summary>
    private const int BORDER_WIDTH = 1;
    private const int MARGIN_WIDTH = 1;
    private const int FONT_SIZE = 2;
    
    private readonly Style mDeemphasizedStyle;
    private readonly Style mEmphasizedStyle;

    private readonly Column mScrollUpPickArea;
    private readonly Text mUpTriangle;
    
    private readonly Column mScrollDownPickArea;
    private readonly Text mDownTriangle;

    private readonly IAutoRepeatManager mAutoRepeatManager;
    private readonly IScrollManager mScrollManager;

    public ScrollPickAreas(Style deemphasizedStyle, Style emphasizedStyle, Style cursorEmphasisStyle,
        IScrollManager scrollManager, IAutoRepeatManager autoRepeatManager)
    {
        mAutoRepeatManager = autoRepeatManager;
        mScrollManager = scrollManager;
        // Both styles are kept so Calculate can switch the borders and triangles between them on
        // every pass.
        mDeemphasizedStyle = deemphasizedStyle;
        mEmphasizedStyle = emphasizedStyle;
        
        Margin = new Margin(MARGIN_WIDTH);
        Gap = MARGIN_WIDTH;

        mScrollUpPickArea = new Column
        {
            Border = new Border(BORDER_WIDTH, mDeemphasizedStyle, cursorEmphasisStyle),
            Padding = new Padding(FONT_SIZE, FONT_SIZE + 1, 0, FONT_SIZE)
        };
        
        mUpTriangle = new Text(EramChar.UpTriangle.ToCharString(), mDeemphasizedStyle, FONT_SIZE)
        {
            Padding = new Padding()
        };
        mScrollUpPickArea.Children.Add(mUpTriangle);
        Children.Add(mScrollUpPickArea);
        
        mScrollDownPickArea = new Column
        {
            Border = new Border(BORDER_WIDTH, mDeemphasizedStyle, cursorEmphasisStyle),
            Padding = new Padding(0, FONT_SIZE + 1, FONT_SIZE, FONT_SIZE)
        };

        mDownTriangle = new Text(EramChar.DownTriangle.ToCharString(), mDeemphasizedStyle, FONT_SIZE)
        {
            HeightGrow = 1,
            VerticalAlignment = VerticalAlignment.Bottom,
            Padding = new Padding()
        };
        mScrollDownPickArea.Children.Add(mDownTriangle);
        Children.Add(mScrollDownPickArea);

        // The column stays hidden until Calculate sees that scrolling is enabled.
        Visibility = Visibility.Hidden;
    }

    public override void Calculate(DisplayEngine engine)
    {
        if (!mScrollManager.ScrollIsEnabled)
        {
            Visibility = Visibility.Hidden;
            // When hidden, the base Calculate still runs so layout stays current, but the pick
            // area styles are left as they were.
            base.Calculate(engine);
            return;
        }

        Visibility = Visibility.Visible;

        if (mScrollManager.ScrollUpIsEnabled)
        {
            mScrollUpPickArea.Border.Style = mEmphasizedStyle;
            mUpTriangle.Style = mEmphasizedStyle;
        }
        else
        {
            mScrollUpPickArea.Border.Style = mDeemphasizedStyle;
            mUpTriangle.Style = mDeemphasizedStyle;
        }

        if (mScrollManager.ScrollDownIsEnabled)
        {
            mScrollDownPickArea.Border.Style = mEmphasizedStyle;
            mDownTriangle.Style = mEmphasizedStyle;
        }
        else
        {
            mScrollDownPickArea.Border.Style = mDeemphasizedStyle;
            mDownTriangle.Style = mDeemphasizedStyle;
        }

        base.Calculate(engine);
    }
    
    public override bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence)
    {
        if (Visibility != Visibility.Visible)
        {
            return false;
        }
        
        // In the StartInput pass both areas get the move whatever their scroll state. The method
        // returns false, so this pass never claims the pick.
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            mScrollUpPickArea.HandleMouseMove(e, precedence);
            mScrollDownPickArea.HandleMouseMove(e, precedence);
            return false;
        }
        
        // The up area is tried first, and only when scrolling up is enabled. A disabled direction
        // can never claim the hover.
        if (mScrollManager.ScrollUpIsEnabled && mScrollUpPickArea.HandleMouseMove(e, precedence))
        {
            return true;
        }

        return mScrollManager.ScrollDownIsEnabled && mScrollDownPickArea.HandleMouseMove(e, precedence);
    }

    public override bool HandleMouseDown(CRCMouseEventArgs e)
    {
        if (Visibility != Visibility.Visible)
        {
            return false;
        }
        
        // Press hit tests use each area's BorderArea and do not check ScrollUpIsEnabled or
        // ScrollDownIsEnabled. A press on a deemphasized area still starts auto repeat. When a
        // point is in both areas, the up area wins because it is checked first.
        if (mScrollUpPickArea.BorderArea.Contains(e.Location))
        {
            // The up area passes false to Scroll and the down area passes true. The pressed button
            // goes to the auto repeat manager with the callback.
            mAutoRepeatManager.StartAutoRepeat(() => mScrollManager.Scroll(false), e.Button);
            return true;
        }

        if (mScrollDownPickArea.BorderArea.Contains(e.Location))
        {
            mAutoRepeatManager.StartAutoRepeat(() => mScrollManager.Scroll(true), e.Button);
            return true;
        }

        return false;
    }
}
