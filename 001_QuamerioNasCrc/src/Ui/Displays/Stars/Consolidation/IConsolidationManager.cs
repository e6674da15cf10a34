/*
 * Exposes all STARS consolidation items read-only, plus a display string for a named
 * configuration.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.SignalR.Client;
using Quamerio.Nas.Crc.Ui.Extensions;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Consolidation;

public interface IConsolidationManager
{
    IReadOnlyCollection<StarsConsolidationItemDto> AllConsolidations();
    string ConsolidationDisplay(string configName);
}
