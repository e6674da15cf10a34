/*
 * Exposes one event that is raised when the header text changes.
 */
namespace Quamerio.Nas.Crc.Ui.Displays;

using System;

public interface IChangesHeaderText
{
    public event EventHandler HeaderTextChanged;
}
