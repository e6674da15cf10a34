/*
 * Two-way map between line number and aircraft id; either lookup may return null.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Input;

public interface ILineNumberRepository
{
    string? GetAircraftId(
        int lineNumber);

    int? GetNumber(
        string aircraftId);
}
