/*
 * Exception carrying a network error code alongside its message, such as insufficient crafting
 * items.
 */
using System;

public class PuzzleException : Exception
{
    public NetworkMessages.ErrorCode ErrorCode;

    public PuzzleException(NetworkMessages.ErrorCode errorCode, string message) : base(message)
    {
        ErrorCode = errorCode;
    }
}
