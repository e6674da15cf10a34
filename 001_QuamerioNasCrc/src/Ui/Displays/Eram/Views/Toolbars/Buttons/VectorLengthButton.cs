/*
 * Toolbar button that steps the sector configuration's velocity vector length through 0, 1, 2, 4
 * and 8. An enter doubles the length, with 0 going to 1, and a pick halves it, with 1 going to 0.
 * The value is read from and written through the sector configuration manager, and the label shows
 * the current value. Picks from an observer, or made without an active server session, are refused
 * with an invalid-selection cursor and nothing is written.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons
{
    public class VectorLengthButton : IncDecButton
    {
        private readonly ISectorConfigurationManager mSectorConfigurationManager;
        private readonly ISessionManager mSessionManager;

        public VectorLengthButton(int subLevel, TearoffBase tearoff, IStyleManager styles, EramDisplayContext displayContext,
                                  IAutoRepeatManager autoRepeatManager, ISectorConfigurationManager sectorConfigurationManager, ISessionManager sessionManager)
            : base(ButtonType.VectorLength, subLevel, tearoff, styles, displayContext, autoRepeatManager)
        {
            mSectorConfigurationManager = sectorConfigurationManager;
            mSessionManager = sessionManager;
        }

        protected override Action<bool> PickAction => HandlePick;

        /// <summary>
        /// The value is read from the manager on every access, so the label and each pick use the
        /// current configuration.
        /// </summary>
        private EramSectorConfigurationDto SectorConfiguration => mSectorConfigurationManager.CurrentConfiguration;

        public override void Populate()
        {
            base.Populate();
            PopulateLabel(null, $"{SectorConfiguration.VelocityVectorLength}");
        }

        private void HandlePick(bool isEnter)
        {
            // This check runs before the length is read, so a refused pick never writes anything.
            if (mSessionManager.CurrentSession.IsObserver || !mSessionManager.CurrentSession.IsServerSessionActive)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);
                return;
            }

            var vectorLength = SectorConfiguration.VelocityVectorLength;
            // For example, 4 with an enter becomes 8, and 4 with a pick becomes 2. A pick at 0
            // publishes an InvalidSelect cursor, and an enter at 8 publishes an InvalidEnter
            // cursor; in both cases nothing is written.
            switch (vectorLength)
            {
                case 0 when isEnter:
                    vectorLength = 1;
                    break;
                case 0:
                    EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelect), EventScope);
                    return;

                case 1:
                    vectorLength = isEnter ? 2 : 0;
                    break;
                case 2:
                    vectorLength = isEnter ? 4 : 1;
                    break;
                case 4:
                    vectorLength = isEnter ? 8 : 2;
                    break;
                case 8 when !isEnter:
                    vectorLength = 4;
                    break;
                case 8:
                    EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidEnter), EventScope);
                    return;

                // Any value outside 0, 1, 2, 4 and 8 leaves the length unchanged and publishes no
                // cursor request.
                default:
                    return;
            }

            // This is reached only after a valid step, so the written value is always one of 0, 1,
            // 2, 4 and 8.
            mSectorConfigurationManager.SetVelocityVectorLength(vectorLength);
        }
    }
}
