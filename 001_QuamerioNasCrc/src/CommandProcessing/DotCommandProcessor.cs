/*
 * Parses a typed dot command, checks its argument count and, for the built-in names, sends a
 * command through the command bus or publishes an event. Any other first word goes to the alias
 * parser along with the session's selected aircraft. An expansion that starts with a dot is fed
 * back into Process; other text goes to the caller's result handler, or is sent as a radio message
 * when there is none. Validation failures throw CommandValidationException with a usage hint.
 */
using System.Reflection;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Commands;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Formatting;

namespace Quamerio.Nas.Crc.CommandProcessing;

/// <summary>
/// Turns a typed dot command into a command on the bus. A line that names no built-in command is
/// expanded as an alias: an expansion that is itself a dot command is processed again, other text
/// goes to the result handler, or out as a radio message when there is none.
/// </summary>
public class DotCommandProcessor : IDotCommandProcessor
{
    private readonly ICommandBus mCommandBus;
    private readonly IAliasParser mAliasParser;
    private readonly ISessionManager mSessionManager;

    public DotCommandProcessor(ICommandBus commandBus, IAliasParser aliasParser, ISessionManager sessionManager)
    {
        mCommandBus = commandBus;
        mAliasParser = aliasParser;
        mSessionManager = sessionManager;
    }

    private ClientSession Session => mSessionManager.CurrentSession;

    public async Task Process(string command, Func<string, Task> resultHandler = null, string fromPositionId = null)
    {
        // The trimmed text is what the alias parser receives, and the equality test after Parse
        // compares against this same string.
        var text = command.Trim();
        var tokens = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length == 0 || !tokens[0].StartsWith('.'))
        {
            throw new CommandValidationException("Not a dot command.");
        }

        // Only the command name is lowercased, so ".MSG" works; arguments keep their case until a
        // branch uppercases callsigns or aircraft ids.
        var name = tokens[0].ToLowerInvariant();
        var args = tokens.Skip(1).ToArray();
        // Joins the arguments from index from with single spaces, so runs of spaces collapse:
        // ".msg n123  hi   there" sends "hi there" to N123.
        string Rest(int from) => string.Join(' ', args.Skip(from));

        switch (name)
        {
            case ".msg":
            case ".chat":
                Require(args, 1, $"{name} CALLSIGN [TEXT]");
                // A lone callsign opens a chat tab instead of sending anything.
                if (args.Length == 1)
                {
                    EventBus.Publish(this, new ChatTabRequested(args[0].ToUpperInvariant(), true));
                }
                else
                {
                    await mCommandBus.Handle(new SendPrivateMessage.Command(args[0].ToUpperInvariant(), Rest(1)));
                }

                return;
            case ".atc":
                Require(args, 1, ".atc TEXT");
                await mCommandBus.Handle(new SendAtcMessage.Command(Rest(0)));
                return;
            case ".wallop":
                Require(args, 1, ".wallop TEXT");
                await mCommandBus.Handle(new SendWallopMessage.Command(Rest(0)));
                return;
            case ".broadcast":
                Require(args, 1, ".broadcast TEXT");
                await mCommandBus.Handle(new SendBroadcastMessage.Command(Rest(0)));
                return;
            case ".vnasbroadcast":
                Require(args, 1, ".vnasbroadcast TEXT");
                await mCommandBus.Handle(new SendVnasBroadcastMessage.Command(Rest(0)));
                return;
            case ".contactme":
                Require(args, 1, ".contactme CALLSIGN");
                // Needs a primary position; the name sent is its radio name, else its name, else
                // an empty string.
                var position = Session.PrimaryPosition ?? throw new CommandValidationException("Not connected.");
                await mCommandBus.Handle(new SendContactMe.Command(args[0].ToUpperInvariant(), position.RadioName ?? position.Name ?? "",
                    FrequencyFormatter.Format(position.Frequency)));
                return;
            case ".ci":
                Require(args, 1, ".ci CALLSIGN");
                await mCommandBus.Handle(new RequestControllerInfo.Command(args[0].ToUpperInvariant()));
                return;
            case ".fp":
                Require(args, 1, ".fp AIRCRAFT");
                await mCommandBus.Handle(new RequestFlightPlan.Command(args[0].ToUpperInvariant()));
                return;
            case ".newbeacon":
                Require(args, 1, ".newbeacon AIRCRAFT");
                await mCommandBus.Handle(new RequestNewBeaconCode.Command(args[0].ToUpperInvariant()));
                return;
            case ".voice":
                Require(args, 2, ".voice AIRCRAFT V|R|T");
                // Any value that ToVoiceType maps to Unknown is rejected before a command is sent.
                var voiceType = args[1].ToVoiceType();
                if (voiceType == VoiceType.Unknown)
                {
                    throw new CommandValidationException("Voice type must be V, R or T.");
                }

                await mCommandBus.Handle(new SetVoiceType.Command(args[0].ToUpperInvariant(), voiceType));
                return;
            case ".autotrack":
                // There is no Require here, so .autotrack with no airports sends an empty list for
                // the primary position.
                var positionId = Session.PrimaryPosition?.Id ?? throw new CommandValidationException("Not connected.");
                await mCommandBus.Handle(new UpdateAutoTrackAirports.Command(positionId, args.Select(a => a.ToUpperInvariant()).ToList()));
                return;
            case ".echo":
                // .echo without text publishes an empty string.
                EventBus.Publish(this, new TextEchoRequested(Rest(0)));
                return;
            case ".note":
                Require(args, 1, ".note TEXT");
                EventBus.Publish(this, new NoteCreated(Rest(0)));
                return;
            case ".ver":
                var assembly = typeof(DotCommandProcessor).Assembly;
                // A missing product or version attribute prints as an empty string, because the
                // null-conditional yields null inside the interpolation.
                EventBus.Notify($"{assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product} " +
                                $"{assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion}");
                return;
        }

        // Without a started session there is no selected aircraft, so $aircraft, $alt and $temp
        // expand to empty.
        var aircraftId = mSessionManager.IsSessionStarted ? Session.SelectedAircraftId : null;
        var expanded = await mAliasParser.Parse(text, aircraftId);
        // Parse returns its input unchanged when the first word is not an alias, so equality here
        // means nothing matched.
        if (expanded == text)
        {
            throw new CommandValidationException($"Unknown command: {tokens[0]}");
        }

        if (expanded.StartsWith('.'))
        {
            // The same handler and position id go along, so a chain of aliases ends wherever the
            // last non-dot expansion is delivered.
            await Process(expanded, resultHandler, fromPositionId);
        }
        else if (resultHandler != null)
        {
            await resultHandler(expanded);
        }
        else
        {
            await mCommandBus.Handle(new SendRadioMessage.Command(expanded));
        }
    }

    private static void Require(string[] args, int count, string usage)
    {
        // Only a minimum is checked; extra arguments are ignored or folded into the text by Rest.
        if (args.Length < count)
        {
            throw new CommandValidationException($"Missing argument. Usage: {usage}");
        }
    }
}
