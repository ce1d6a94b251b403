// Stand-in for the Nakama game server itself: all state in memory in this process; nothing is contacted over the network.
using System.Collections.Generic;

namespace Nakama
{
    /// <summary>An account held by NakamaServer; a snapshot of it is the INSelf answer.</summary>
    public class NakamaUser : INSelf
    {
        internal NakamaUser(string id)
        {
            Id = id;
            Metadata = "{}";
            DeviceIds = new List<string>();
        }

        public string Id { get; private set; }

        public string CustomId { get; internal set; }

        public List<string> DeviceIds { get; private set; }

        public string FacebookId { get; internal set; }

        public string Fullname { get; internal set; }

        public string AvatarUrl { get; internal set; }

        public string Location { get; internal set; }

        public string Metadata { get; internal set; }

        internal INSelf Snapshot()
        {
            var copy = (NakamaUser)MemberwiseClone();
            copy.DeviceIds = new List<string>(DeviceIds);
            return copy;
        }
    }
}
