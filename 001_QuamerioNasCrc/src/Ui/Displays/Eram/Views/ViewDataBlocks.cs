/*
 * Keeps one render object per data block in step with the repository, draws them each frame and
 * turns mouse input into picks. Render first calls Synchronize so both dictionaries match the
 * repository. It then takes the blink and time share phases from the tick count and draws every
 * block, then each full data block's RDB object, with those phases. HandleMouseDown handles only
 * the kinds of pick its precedence names: it hands the first visible block hit to the input
 * manager, the event bus or a field menu. HandleMouseMove only rewrites dwell flags.
 */
using System.Drawing;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks.FdbMenus;
using Quamerio.Nas.Crc.Utils;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;
using PickPrecedence = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.PickPrecedenceManager.PickPrecedence;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// Keeps one render object per data block in the repository (plus the CRR distance of each full
/// data block), draws them with the shared blink and time share phases, and routes picks on their
/// fields to the input manager.
/// </summary>
public class ViewDataBlocks : IView, IEramInputSink
{
    /// <summary>
    /// Half period of the blink: the blink is on for 500 ms, then off for 500 ms.
    /// </summary>
    private const int BLINK_INTERVAL_MS = 500;
    /// <summary>
    /// The time share phase flips every 1500 ms.
    /// </summary>
    private const int TIME_SHARE_INTERVAL_MS = 1500;

    private readonly EramDisplayContext mDisplayContext;
    private readonly IDataBlockRepository mRepository;
    private readonly IDataBlockRenderObjectFactory mFactory;
    private readonly IInputManager mInputManager;
    private readonly IMcaManager mMcaManager;
    /// <summary>
    /// Keyed by data block id. After Synchronize it holds exactly one render object per block in
    /// the repository.
    /// </summary>
    private readonly Dictionary<string, BaseDataBlockRenderObject> mRenderObjects = [];
    /// <summary>
    /// Only full data block ids have an entry here, and each is removed together with its block's
    /// render object.
    /// </summary>
    private readonly Dictionary<string, RdbRenderObject> mRdbs = [];

    public ViewDataBlocks(EramDisplayContext displayContext, IDataBlockRepository repository, IDataBlockRenderObjectFactory factory,
        IInputManager inputManager, IMcaManager mcaManager)
    {
        mDisplayContext = displayContext;
        mRepository = repository;
        mFactory = factory;
        mInputManager = inputManager;
        mMcaManager = mcaManager;
    }

    public void Render()
    {
        // Synchronizing before drawing means blocks added, replaced or removed since the last
        // frame are already correct on this frame.
        Synchronize();

        var now = Environment.TickCount64;
        // Integer division of the tick count. At now = 1250, 1250 / 500 = 2, which is even, so the
        // blink is on. At 1600 the result is 3, so it is off.
        var blinkOn = now / BLINK_INTERVAL_MS % 2 == 0;
        // At now = 1600, 1600 / 1500 = 1, which is odd, so the phase is false. From 3000 it is
        // true again.
        var timeSharePhase = now / TIME_SHARE_INTERVAL_MS % 2 == 0;

        foreach (var renderObject in mRenderObjects.Values)
            renderObject.Render(blinkOn, timeSharePhase);

        // RDB objects are drawn after all data block render objects.
        foreach (var rdb in mRdbs.Values)
            rdb.Render(blinkOn, timeSharePhase);
    }

    /// <summary>
    /// A block whose object was replaced in the repository (its format changed) gets a new render
    /// object; blocks no longer in the repository are dropped.
    /// </summary>
    private void Synchronize()
    {
        var dataBlocks = mRepository.GetAll();
        // A set makes the removal check below one lookup per id.
        var ids = dataBlocks.Select(d => d.Id).ToHashSet();

        // The stale keys are copied to a list first, because removing entries while enumerating
        // the dictionary's Keys throws. The block's RDB goes with it.
        foreach (var id in mRenderObjects.Keys.Where(id => !ids.Contains(id)).ToList())
        {
            mRenderObjects.Remove(id);
            mRdbs.Remove(id);
        }

        foreach (var dataBlock in dataBlocks)
        {
            // A render object is kept only while its DataBlock still compares equal to the
            // repository's object. Otherwise it is rebuilt.
            if (mRenderObjects.TryGetValue(dataBlock.Id, out var existing) && existing.DataBlock == dataBlock)
                continue;

            // The old RDB is dropped before rebuilding, so a block that is no longer an Fdb does
            // not keep one.
            mRdbs.Remove(dataBlock.Id);
            // The switch picks the factory overload by runtime type. The last arm treats every
            // remaining block as an UnpairedLdb.
            mRenderObjects[dataBlock.Id] = dataBlock switch
            {
                Fdb fdb => mFactory.CreateDataBlockRo(fdb),
                Cdb cdb => mFactory.CreateDataBlockRo(cdb),
                PairedLdb pairedLdb => mFactory.CreateDataBlockRo(pairedLdb),
                _ => mFactory.CreateDataBlockRo((UnpairedLdb)dataBlock)
            };

            // Only full data blocks get an RDB.
            if (dataBlock is Fdb rdbFdb)
                mRdbs[dataBlock.Id] = mFactory.CreateRdbRo(rdbFdb);
        }
    }

    /// <summary>
    /// Dwell follows the cursor: every block whose dwell box holds the cursor is dwelled. The move
    /// is not taken, so views below still see it.
    /// </summary>
    public bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedence precedence, string? id)
    {
        // On any precedence other than FdbFields this does nothing.
        if (precedence != PickPrecedence.FdbFields)
            return false;

        foreach (var renderObject in mRenderObjects.Values)
        {
            switch (renderObject)
            {
                case FdbRenderObject fdb:
                    // The flag is rewritten for each block, so moving off a block clears it, and a
                    // hidden block is never dwelled. Render objects of other types keep their
                    // flags.
                    fdb.Fdb.IsDwelled = fdb.IsVisible && fdb.DwellBoxBounds.Contains(e.Location);
                    break;
                case CdbRenderObject cdb:
                    cdb.Cdb.IsDwelled = cdb.IsVisible && cdb.DwellBoxBounds.Contains(e.Location);
                    break;
                case PairedLdbRenderObject ldb:
                    ldb.PairedLdb.IsDwelled = ldb.IsVisible && ldb.DwellBox.Contains(e.Location);
                    break;
            }
        }

        // The move is never consumed.
        return false;
    }

    public bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedence precedence, string? id)
    {
        // Clicks with a button for which IsTbpOrTbe is false are left for other sinks.
        if (!e.Button.IsTbpOrTbe())
            return false;

        // The middle button is treated as TBE; the other accepted button is a plain pick.
        var isTbe = e.Button == MouseButton.Middle;
        // This is a deferred query, so visibility is checked when Pick enumerates it.
        var fdbs = mRenderObjects.Values.OfType<FdbRenderObject>().Where(f => f.IsVisible);

        switch (precedence)
        {
            case PickPrecedence.TrackPositionSymbol:
            case PickPrecedence.TrackPositionSymbolWithSelectionEmphasis:
                return Pick(fdbs, precedence, f => f.TrackSymbolBounds, f => mInputManager.HandleTrackPositionPicked(f.Fdb, isTbe));
            case PickPrecedence.FdbHsfIndicator:
            case PickPrecedence.FdbHsfIndicatorWithUserEmphasis:
            case PickPrecedence.FdbHsfIndicatorWithSelectionEmphasis:
                return Pick(fdbs, precedence, f => f.HsfIndicatorBounds, f => mInputManager.HandleHsfIndicatorPicked(f.Fdb));
            case PickPrecedence.FdbPointOutIndicator:
            case PickPrecedence.FdbPointOutIndicatorWithUserEmphasis:
            case PickPrecedence.FdbPointOutIndicatorWithSelectionEmphasis:
                // A pointout indicator pick publishes a request for the pointouts view on the
                // display's event scope instead of calling the input manager.
                return Pick(fdbs, precedence, f => f.PointoutIndicatorBounds, f => EventBus.Publish(this, new PointoutsViewRequested(f), mDisplayContext.EventScope));
            case PickPrecedence.FdbManualMarkedOnFrequency:
            case PickPrecedence.FdbManualMarkedOnFrequencyWithUserEmphasis:
            case PickPrecedence.FdbManualMarkedOnFrequencyWithSelectionEmphasis:
                return Pick(fdbs, precedence, f => f.OnFrequencyIndicatorBounds, f => mInputManager.HandleOnFrequencyIndicatorPicked(f.Fdb));
            case PickPrecedence.FdbFields:
            case PickPrecedence.FdbFieldsWithUserEmphasis:
            case PickPrecedence.FdbFieldsWithSelectionEmphasis:
                // Full data blocks are tried first. Conflict data blocks are tried only if no FDB
                // dwell box holds the point, and field A bounds then decide between a field A pick
                // and a block pick.
                return Pick(fdbs, precedence, f => f.DwellBoxBounds, f => HandleFdbFieldsPicked(f, e.Location, isTbe))
                       || Pick(mRenderObjects.Values.OfType<CdbRenderObject>().Where(c => c.IsVisible), precedence, c => c.DwellBoxBounds,
                           c => PickFieldOrBlock(c.DataBlock, c.FieldABounds.Contains(e.Location), isTbe));
            case PickPrecedence.PairedLdbFields:
            case PickPrecedence.PairedLdbFieldsWithUserEmphasis:
            case PickPrecedence.PairedLdbFieldsWithSelectionEmphasis:
            case PickPrecedence.PairedEldbFields:
            case PickPrecedence.PairedEldbFieldsWithUserEmphasis:
            case PickPrecedence.PairedEldbFieldsWithSelectionEmphasis:
                // LDB and ELDB precedences share one case, and the enum name prefix selects the
                // kind. For example, PairedEldbFieldsWithUserEmphasis gives isEldb true, so only
                // enhanced paired LDBs qualify.
                var isEldb = precedence.ToString().StartsWith("PairedEldb");
                return Pick(mRenderObjects.Values.OfType<PairedLdbRenderObject>().Where(l => l.IsVisible && l.PairedLdb.IsEnhanced == isEldb), precedence,
                    l => l.DwellBox, l => PickFieldOrBlock(l.DataBlock, l.FieldA.Contains(e.Location), isTbe));
            default:
                return false;
        }

        // The emphasis variants of a precedence only pick blocks that carry that emphasis: user
        // emphasis is dwell; selection emphasis is not kept for these blocks, so it picks none.
        bool Pick<T>(IEnumerable<T> renderObjects, PickPrecedence pickPrecedence, Func<T, Rectangle> bounds, Action<T> action)
            where T : BaseDataBlockRenderObject
        {
            // The emphasis variant is read from the enum member's name, so renaming a member
            // changes what it picks.
            var name = pickPrecedence.ToString();
            if (name.EndsWith("WithSelectionEmphasis"))
                return false;

            var withUserEmphasis = name.EndsWith("WithUserEmphasis");
            // The first hit in dictionary enumeration order wins. With user emphasis, a hit whose
            // dwell is not displayed is passed over.
            var picked = renderObjects.FirstOrDefault(r => bounds(r).Contains(e.Location) && (!withUserEmphasis || IsDwellDisplayed(r.DataBlock)));
            if (picked == null)
                return false;

            // The action runs for one block only, and returning true tells the caller the click
            // was taken.
            action(picked);
            return true;
        }
    }

    /// <summary>
    /// Unpaired LDBs and any other type report no dwell, so they never pass a user-emphasis pick.
    /// </summary>
    private static bool IsDwellDisplayed(BaseDataBlock dataBlock) => dataBlock switch
    {
        Fdb fdb => fdb.DwellDisplayed,
        Cdb cdb => cdb.DwellDisplayed,
        PairedLdb ldb => ldb.DwellDisplayed,
        _ => false
    };

    private void PickFieldOrBlock(BaseDataBlock dataBlock, bool isFieldA, bool isTbe)
    {
        // A hit in field A goes to the field A handler and anywhere else to the block handler. The
        // TBE flag is passed through unchanged.
        if (isFieldA)
            mInputManager.HandleFieldAPicked(dataBlock, isTbe);
        else
            mInputManager.HandleDataBlockPicked(dataBlock, isTbe);
    }

    /// <summary>
    /// With nothing typed, a plain pick on the altitude or a fourth line field opens that field's
    /// menu; anything else picks field A or the block.
    /// </summary>
    private void HandleFdbFieldsPicked(FdbRenderObject fdb, Point location, bool isTbe)
    {
        // Menus open only on a plain pick while the preview area holds nothing. A TBE pick or
        // pending input falls through to the field A or block pick.
        if (!isTbe && mMcaManager.PreviewAreaIsEmpty)
        {
            // Fields are tested in order: altitude, heading, speed, then free text. If rectangles
            // overlap, the first one containing the point wins.
            FdbMenuType? menu = fdb.AltitudeFieldBounds.Contains(location) ? FdbMenuType.Altitude
                : fdb.HeadingFieldBounds.Contains(location) ? FdbMenuType.Heading
                : fdb.SpeedFieldBounds.Contains(location) ? FdbMenuType.Speed
                : fdb.FreeTextFieldBounds.Contains(location) ? FdbMenuType.FreeFormText
                : null;

            if (menu is { } menuType)
            {
                EventBus.Publish(this, new FdbMenuRequested(fdb, menuType), mDisplayContext.EventScope);
                // Returning here keeps the menu request from also picking the block.
                return;
            }
        }

        PickFieldOrBlock(fdb.DataBlock, fdb.FieldABounds.Contains(location), isTbe);
    }
}
