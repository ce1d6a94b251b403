// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>The connection settings a client was built with; nothing is ever dialled.</summary>
    public interface INClient
    {
        string ServerKey { get; }

        TransportType Transport { get; }

        string Host { get; }

        uint Port { get; }

        bool SSL { get; }

        bool Trace { get; }

        uint Timeout { get; }

        uint ConnectTimeout { get; }
    }
}
