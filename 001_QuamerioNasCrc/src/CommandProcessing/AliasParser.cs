/*
 * Loads the alias file for the current session's ARTCC into a case-insensitive map and expands a
 * typed line whose first word names an alias. HandleEvent reloads the map on each
 * ClientSessionStarted event. Parse then fills in the numbered arguments and, when a '$' is still
 * left, the session and target variables through ReplaceVariables. DotCommandProcessor calls Parse
 * for any dot command it does not handle itself.
 */
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Formatting;

namespace Quamerio.Nas.Crc.CommandProcessing;

/// <summary>
/// Expands the ARTCC's aliases: lines of the form ".name text", where $1 to $9 take the typed
/// arguments, $aircraft the target aircraft, $callsign, $radioname and $freq our position, and
/// $alt and $temp the target's altitudes. Lines starting with ';' are comments.
/// </summary>
public class AliasParser : IAliasParser
{
    /// <summary>
    /// Keys keep the leading dot, e.g. ".hi", and match regardless of case, so a typed ".HI" finds
    /// the same alias.
    /// </summary>
    private readonly Dictionary<string, string> mAliases = new(StringComparer.OrdinalIgnoreCase);
    private readonly IDownloader mDownloader;
    private readonly INasConfigurationProvider mNasConfigurationProvider;
    private readonly ISessionManager mSessionManager;

    public AliasParser(IDownloader downloader, INasConfigurationProvider nasConfigurationProvider, ISessionManager sessionManager)
    {
        mDownloader = downloader;
        mNasConfigurationProvider = nasConfigurationProvider;
        mSessionManager = sessionManager;
        EventBus.Register(this);
    }

    public async void HandleEvent(ClientSessionStarted _)
    {
        try
        {
            await LoadAliases();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error loading aliases");
        }
    }

    public async Task LoadAliases()
    {
        // The download comes before Clear, so a failed download throws with the old aliases still
        // in place, and HandleEvent logs the error.
        var text = await mDownloader.DownloadStringAsync(mNasConfigurationProvider.GetAliasesUrl(mSessionManager.CurrentSession.Profile.ArtccId));
        mAliases.Clear();
        foreach (var line in text.Split('\n').Select(l => l.Trim()))
        {
            var space = line.IndexOf(' ');
            // space > 1 needs a name of at least one character after the dot. Lines starting with
            // ';' or any other character are skipped, and a repeated name keeps its last line.
            if (line.StartsWith('.') && space > 1)
            {
                mAliases[line[..space]] = line[(space + 1)..].Trim();
            }
        }
    }

    public Task<string> Parse(string userText, string aircraftId = null)
    {
        var tokens = userText.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length == 0 || !mAliases.TryGetValue(tokens[0], out var expansion))
        {
            return Task.FromResult(userText);
        }

        // Missing arguments become empty: alias ".hi hello $1 $2" typed as ".hi N123" gives "hello
        // N123 ", which is trimmed at the end to "hello N123".
        for (var i = 9; i >= 1; i--)
        {
            expansion = expansion.Replace("$" + i, i < tokens.Length ? tokens[i] : "");
        }

        if (expansion.Contains('$'))
        {
            expansion = ReplaceVariables(expansion, aircraftId);
        }

        return Task.FromResult(expansion.Trim());
    }

    private string ReplaceVariables(string text, string? aircraftId)
    {
        TargetContext? context = null;
        if (!string.IsNullOrEmpty(aircraftId))
        {
            var request = new TargetContextRequested(aircraftId);
            // Context is read back from the request after Publish returns; if no handler set it,
            // $alt and $temp become empty.
            EventBus.Publish(this, request);
            context = request.Context;
        }

        var session = mSessionManager.IsSessionStarted ? mSessionManager.CurrentSession : null;
        var position = session?.PrimaryPosition;
        return text
            .Replace("$aircraft", aircraftId ?? "")
            .Replace("$callsign", session?.Callsign ?? "")
            .Replace("$radioname", position?.RadioName ?? "")
            .Replace("$freq", position == null ? "" : FrequencyFormatter.Format(position.Frequency))
            .Replace("$alt", context?.Altitude?.ToString() ?? "")
            .Replace("$temp", context?.TemporaryAltitude?.ToString() ?? "");
    }
}
