/*
 * An exception type that can be created bare or with a message passed to the base Exception.
 */
using System;

namespace Quamerio.Nas.Crc.Profiles;

public class InvalidProfileException : Exception
{
    public InvalidProfileException()
    {
    }

    // ReSharper disable once UnusedMember.Global
    public InvalidProfileException(string message)
        : base(message)
    {
    }
}
