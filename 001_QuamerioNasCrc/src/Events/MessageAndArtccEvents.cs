/*
 * Immutable record types describe broadcast, private-message and ARTCC install or uninstall
 * notifications, all implementing IGlobalEvent.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Crc.Events;

public record BroadcastMessageSent(string Text) : IGlobalEvent;

public record BroadcastMessageReceived(string From, string Text) : IGlobalEvent;

public record VnasBroadcastMessageSent(string Text) : IGlobalEvent;

public record VnasBroadcastMessageReceived(string From, string Text) : IGlobalEvent;

public record PrivateMessageSent(string To, string Text) : IGlobalEvent;

public record ContactMeSent(string To) : IGlobalEvent;

public record PrivateMessageReceived(string From, string Text) : IGlobalEvent;

/// <summary>
/// Record equality compares Entries by list reference, not contents, so two events with identical
/// entries in separate lists are unequal.
/// </summary>
public record LastTxRequested(string Header, List<string> Entries) : IGlobalEvent;

public record ArtccInstalled(string ArtccId) : IGlobalEvent;

public record ArtccUninstalled(string ArtccId) : IGlobalEvent;
