// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Records the settings given to its Builder.</summary>
    public class NClient : INClient
    {
        private NClient()
        {
        }

        public string ServerKey { get; private set; }

        public TransportType Transport { get; private set; }

        public string Host { get; private set; }

        public uint Port { get; private set; }

        public bool SSL { get; private set; }

        public bool Trace { get; private set; }

        public uint Timeout { get; private set; }

        public uint ConnectTimeout { get; private set; }

        public class Builder
        {
            private readonly NClient _client = new NClient();

            public Builder(string serverKey, TransportType transportType)
            {
                _client.ServerKey = serverKey;
                _client.Transport = transportType;
            }

            public Builder Host(string host)
            {
                _client.Host = host;
                return this;
            }

            public Builder Port(uint port)
            {
                _client.Port = port;
                return this;
            }

            public Builder SSL(bool ssl)
            {
                _client.SSL = ssl;
                return this;
            }

            public Builder Trace(bool trace)
            {
                _client.Trace = trace;
                return this;
            }

            public Builder Timeout(uint timeout)
            {
                _client.Timeout = timeout;
                return this;
            }

            public Builder ConnectTimeout(uint connectTimeout)
            {
                _client.ConnectTimeout = connectTimeout;
                return this;
            }

            public INClient Build()
            {
                return (INClient)_client.MemberwiseClone();
            }
        }
    }
}
