/*
 * Pairs a Version with an updater URL string; as a record, instances compare by value.
 */
using System;

namespace Quamerio.Nas.Crc.Updates;

public record ClientVersionInfo(Version Version, string UpdaterUrl);
