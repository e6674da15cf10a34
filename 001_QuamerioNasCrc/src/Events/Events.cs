using System.Numerics;
using GeoJSON.Text.Geometry;
using Ninject;
using Quamerio.Nas.Crc.Client;
using Quamerio.Nas.Crc.DoG.Client;
using Quamerio.Nas.Crc.Ratcf;
using Quamerio.Nas.Crc.Services;
using Quamerio.Nas.Crc.ViewModels;
using Quamerio.Nas.Crc.Views;
using Quamerio.Nas.Navigation;
using Quamerio.Nas.Radar;
using Quamerio.Nas.Radar.Aircraft;
using Quamerio.Nas.Radar.Helpers;
using Quamerio.Nas.Services.Files;
using Quamerio.Nas.Services.FIR;
using Quamerio.Nas.Services.SystemMap;
using Quamerio.Nas.Services.TDM;
using Quamerio.Nas.Services.Users;
using Quamerio.Nas.Services.Users.Models;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Event that triggers if there is text to echo in RCAG areas
/// </summary>
public record TextEchoRequested(string Text) : IGlobalEvent;

/// <summary>
/// Event that triggers when a note is created
/// </summary>
public record NoteCreated(string Text) : IGlobalEvent;
