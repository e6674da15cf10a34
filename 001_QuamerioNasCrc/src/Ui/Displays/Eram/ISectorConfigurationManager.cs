/*
 * Gives access to the current sector configuration and takes calls to set the selected CRR color
 * and, as an awaitable Task, the velocity vector length.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

public interface ISectorConfigurationManager
{
    /// <summary>
    /// Gets the current configuration.
    /// </summary>
    EramSectorConfigurationDto CurrentConfiguration { get; }
    void SetSelectedCrrColor(CrrColor color);

    /// <inheritdoc cref="VectorManager.SetTargetVectorLength"/>
    Task SetVelocityVectorLength(int length);
}
