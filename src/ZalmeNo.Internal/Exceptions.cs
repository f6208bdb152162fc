using System;

namespace ZalmeNo.Internal
{
    /// <summary>A request the game server refused, with its status.</summary>
    public class GameTcpException<TStatus> : Exception
    {
        public TStatus Status { get; }

        public GameTcpException(TStatus status, string message) : base($"{status}: {message}")
        {
            Status = status;
        }
    }

    /// <summary>The game server can't be reached.</summary>
    public class DisconnectException : Exception
    {
        public DisconnectException() : base("Not connected to the game server")
        {
        }
    }
}
