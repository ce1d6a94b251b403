// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Kinds of error answer.</summary>
    public enum ErrorCode
    {
        RuntimeException,
        UnrecognizedPayload,
        MissingPayload,
        BadInput,
        AuthError,
        UserNotFound,
        UserRegisterInuse,
        UserLinkInuse,
        UserLinkProviderUnavailable,
        UserUnlinkDisallowed,
        UserHandleInuse,
        StorageRejected,
        Unknown
    }
}
