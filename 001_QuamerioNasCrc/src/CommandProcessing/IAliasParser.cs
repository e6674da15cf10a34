/*
 * Declares async alias loading and parsing of user text, optionally for one aircraft ID.
 */
using System.Threading.Tasks;

namespace Quamerio.Nas.Crc.CommandProcessing;

public interface IAliasParser
{
    Task LoadAliases();
    Task<string> Parse(string userText, string aircraftId = null);
}
