// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>The connection settings are taken and dropped: no server host is ever contacted.</summary>
    public class NClient : INClient
    {
        private NClient()
        {
        }

        public class Builder
        {
            public Builder(string serverKey, TransportType transportType)
            {
            }

            public Builder Host(string host)
            {
                return this;
            }

            public Builder Port(uint port)
            {
                return this;
            }

            public Builder SSL(bool ssl)
            {
                return this;
            }

            public Builder Trace(bool trace)
            {
                return this;
            }

            public Builder Timeout(uint timeout)
            {
                return this;
            }

            public Builder ConnectTimeout(uint connectTimeout)
            {
                return this;
            }

            public INClient Build()
            {
                return new NClient();
            }
        }
    }
}
