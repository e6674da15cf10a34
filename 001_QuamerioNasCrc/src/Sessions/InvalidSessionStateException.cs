/*
 * An exception type for session state errors, creatable without arguments or with a message.
 */
using System;

namespace Quamerio.Nas.Crc.Sessions;

public class InvalidSessionStateException : Exception
{
    public InvalidSessionStateException()
    {
    }

    // ReSharper disable once UnusedMember.Global
    public InvalidSessionStateException(string message)
        : base(message)
    {
    }
}
