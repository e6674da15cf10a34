/*
 * Backs the add-transceiver-set dialog with one row for each position of every facility in the
 * current session's ARTCC. The constructor records each position's facility id, because the voice
 * manager calls need it alongside the position. AddCommand passes the selected position to
 * ExtendPrimaryFrequency or AddSecondaryFrequency, depending on the flag given at construction,
 * and then closes the view.
 */
using System.Collections.ObjectModel;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Crc.Voice;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

/// <summary>
/// Picks a position of the session's ARTCC whose frequency is added to the voice switch, either
/// extending the primary frequency with its transceivers or as a secondary frequency.
/// </summary>
public class AddTransceiverSetViewModel : IViewCloser
{
    private readonly IVoiceManager mVoiceManager;
    private readonly bool mExtendPrimaryFrequency;
    /// <summary>
    /// Keyed by Position, so two positions that compare equal keep the facility id of the one
    /// enumerated last.
    /// </summary>
    private readonly Dictionary<Position, string> mFacilityIds = [];

    public string Title => mExtendPrimaryFrequency ? "Extend Primary Frequency" : "Add Secondary Frequency";
    public ObservableCollection<PositionViewModel> Positions { get; } = [];
    public PositionViewModel? SelectedPosition { get; set; }
    /// <summary>
    /// Starts as a no-op, so calling Add before the view sets this adds the frequency but leaves
    /// the dialog open.
    /// </summary>
    public Action CloseView { get; set; } = () => { };
    public IRelayCommand AddCommand { get; }

    public AddTransceiverSetViewModel(ISessionManager sessionManager, IVoiceManager voiceManager, bool extendPrimaryFrequency)
    {
        mVoiceManager = voiceManager;
        mExtendPrimaryFrequency = extendPrimaryFrequency;
        AddCommand = new RelayCommand(Add);

        foreach (var facility in sessionManager.CurrentSession.Artcc.GetAllFacilities())
        {
            foreach (var position in facility.Positions)
            {
                // Filled in the same pass as Positions, so every selectable row has an entry and
                // the lookup in Add cannot miss.
                mFacilityIds[position] = facility.Id;
                Positions.Add(new PositionViewModel(position));
            }
        }
    }

    private void Add()
    {
        if (SelectedPosition == null)
        {
            // With nothing selected the command does nothing and the dialog stays open.
            return;
        }

        var position = SelectedPosition.Position;

        if (mExtendPrimaryFrequency)
        {
            mVoiceManager.ExtendPrimaryFrequency(mFacilityIds[position], position);
        }
        else
        {
            mVoiceManager.AddSecondaryFrequency(mFacilityIds[position], position);
        }

        // Runs only after the voice manager call returns; if that call throws, the dialog stays
        // open.
        CloseView();
    }
}
