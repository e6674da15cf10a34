/*
 * Exception whose message is exactly the validation error text passed in.
 */
using System;

namespace Quamerio.Nas.Crc.CommandProcessing;

public class CommandValidationException : Exception
{
    public CommandValidationException(string error)
        : base(error)
    {
    }
}
