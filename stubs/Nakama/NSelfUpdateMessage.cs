// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Changes only the profile fields that were set on the builder.</summary>
    public class NSelfUpdateMessage : INCollatedMessage<bool>
    {
        private string _fullname;
        private string _avatarUrl;
        private string _location;
        private string _metadata;

        bool INCollatedMessage<bool>.Execute(NakamaUser user)
        {
            user.Fullname = _fullname ?? user.Fullname;
            user.AvatarUrl = _avatarUrl ?? user.AvatarUrl;
            user.Location = _location ?? user.Location;
            user.Metadata = _metadata ?? user.Metadata;
            return true;
        }

        public class Builder
        {
            private readonly NSelfUpdateMessage _message = new NSelfUpdateMessage();

            public Builder Fullname(string fullname)
            {
                _message._fullname = fullname;
                return this;
            }

            public Builder AvatarUrl(string avatarUrl)
            {
                _message._avatarUrl = avatarUrl;
                return this;
            }

            public Builder Location(string location)
            {
                _message._location = location;
                return this;
            }

            /// <summary>Profile metadata as a JSON text.</summary>
            public Builder Metadata(string metadata)
            {
                _message._metadata = metadata;
                return this;
            }

            public NSelfUpdateMessage Build()
            {
                return (NSelfUpdateMessage)_message.MemberwiseClone();
            }
        }
    }
}
