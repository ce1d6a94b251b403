/*
 * Keeps one static connection to a Nakama game server and wraps its callback-based requests in RSG
 * promises for the rest of the game. Init builds the client, choosing the beta or the release host
 * by whether the build is a debug build. It also attaches error and disconnect handlers that
 * rebuild the client and log in again. Every login path ends in NakamaSessionHandler, which
 * connects the socket, saves the session token and brings the server profile's name, avatar and
 * country in line with local data. Request timeouts advance only through ExecuteActions, which
 * also runs the client's queued actions, and most request methods first log in through AutoLogin
 * when not connected and then repeat themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Gamelogic.Extensions;
using Nakama;
using RSG;
using Saves;
using UnityEngine;
using Utils;

namespace Cloud
{
    /// <summary>
    /// All state is static, so the whole game shares one client, one session and one set of pending
    /// timeout clocks.
    /// </summary>
    public static class NakamaClient
    {
        /// <summary>
        /// Null until Init has run; ExecuteActions checks for that, but the login and request
        /// methods call it directly, so Init has to come first.
        /// </summary>
        private static NManagedClient _client;
        /// <summary>
        /// Clocks started by HandleTimeout, one per request; ExecuteActions advances them and drops
        /// those that have finished.
        /// </summary>
        private static List<Clock> _timers = new List<Clock>();

        /// <summary>
        /// Set by NakamaSessionHandler before the socket connection is confirmed, and cleared by
        /// Init, Disconnect and the disconnect handler.
        /// </summary>
        private static INSession _session;
        /// <summary>
        /// Set only once the socket connection succeeds, so Connected turns true only after that;
        /// it also serves as the owner id in LoadMeInLeaderboard and ReadBucketValue.
        /// </summary>
        private static string _userId;

        /// <summary>
        /// Server profile of the player, replaced by each successful FetchSelf; it stays null until
        /// the first fetch and is not cleared by Init or Disconnect.
        /// </summary>
        public static INSelf Self { get; private set; }

        public static bool Connected
        {
            // Both must be set: a session alone means a connection attempt is still in progress,
            // and the disconnect handler clears only _session, which is enough to make this false.
            get { return _session != null && _userId != null; }
        }

        private const string HttpKey = "<HTTP_KEY>";
        private const string ServerKey = "<SERVER_KEY>";
        private const string ReleaseServer = "live.game-server.example";
        private const string BetaServer = "beta.game-server.example";
        /// <summary>
        /// Each host has its own port and SSL setting; Init picks the pair by the debug build flag,
        /// so debug builds use 7350 without SSL and release builds use 443 with SSL.
        /// </summary>
        private const uint ReleasePort = 443;
        private const uint BetaPort = 7350;
        private const bool ReleaseSsl = true;
        private const bool BetaSsl = false;
        private const uint Timeout = 5000; // millisec

        /// <summary>
        /// Message of the exception FetchSelf rejects with when there is no connection.
        /// </summary>
        public const string NoInternetError = "NoInternet";
        public const string TimeoutError = "Timeout";

        /// <summary>
        /// Replaces the client with a new one and drops any earlier session and user id, so
        /// Connected is false until a login completes. It can run many times, because both handlers
        /// below call it again.
        /// </summary>
        public static void Init()
        {
            // Only a connected old client is disconnected first; otherwise it is simply replaced.
            if (_client != null && Connected)
            {
                _client.Disconnect();
            }

            _session = null;
            _userId = null;
            try
            {
                var isBeta = Debug.isDebugBuild;
                // Timeout serves as both the request timeout and the connect timeout of the
                // client; the promise timeouts set by HandleTimeout are separate and use their own
                // value.
                var builder = new NClient.Builder(ServerKey, TransportType.WebSocket)
                    .Host(isBeta ? BetaServer : ReleaseServer)
                    .Port(isBeta ? BetaPort : ReleasePort)
                    .SSL(isBeta ? BetaSsl : ReleaseSsl)
                    .Trace(false)
                    .Timeout(Timeout)
                    .ConnectTimeout(Timeout);
                var client = builder.Build();
                _client = new NManagedClient(client);
                // A runtime exception from the server is treated as fatal to the connection, so a
                // fresh client is built and AutoLogin tries Facebook or device login again. Other
                // error codes are only logged.
                _client.OnError = error =>
                {
                    Debug.LogErrorFormat("Nakama unhandled error\n{0}:{1}", error.Code, error.Message);
                    if (error.Code.Equals(ErrorCode.RuntimeException))
                    {
                        Init();
                        AutoLogin();
                    }
                };
                _client.OnDisconnect = evt =>
                {
                    Debug.LogFormat("Nakama Disconnected from server.\nCode: {1}, Reason '{0}'", evt.Reason, evt.Code);
                    _session = null; // mark session as dirty
                    // Code 1000 is the WebSocket normal closure; any other code rebuilds the
                    // client and logs in again. _session is cleared in both cases, so Connected is
                    // false right away.
                    if (evt.Code != 1000)
                    {
                        Init();
                        AutoLogin();
                    }
                };
            }
            catch (Exception e)
            {
                // A failure while building is only logged, and _client keeps whatever it held
                // before, which is null on the first call.
                Debug.LogErrorFormat("{0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Meant to be called regularly, such as once per frame with that frame's time. The
        /// client's queued actions run first, so a response that arrived since the last call
        /// settles its promise before the clocks are checked and is not rejected as a timeout.
        /// </summary>
        public static void ExecuteActions(float deltaTime)
        {
            // An exception thrown by a queued action is logged and does not stop the clocks from
            // being advanced.
            try
            {
                if (_client != null)
                {
                    _client.ExecuteActions();
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("{0}\n{1}", e.Message, e.StackTrace);
            }

            // Finished clocks are collected first and removed afterwards. The loop runs over a
            // copy, because an expiring clock's handlers may send requests that add clocks.
            List<Clock> finished = new List<Clock>();
            foreach (var clock in _timers.ToArray())
            {
                // deltaTime is the unit of every request timeout: a clock reset to 5 expires once
                // the values passed here add up to 5, which is 300 calls at 60 frames per second
                // if the time is in seconds.
                clock.Update(deltaTime);
                if (clock.IsDone)
                {
                    finished.Add(clock);
                }
            }

            // Removing after the loop keeps the copy and the list in step; a clock added during
            // this call is advanced only from the next call on.
            foreach (var clock in finished)
            {
                _timers.Remove(clock);
            }
        }

        /// <summary>
        /// Clearing _session makes Connected false, so the next request logs in again through
        /// AutoLogin. _userId and Self are left as they were.
        /// </summary>
        public static void Disconnect()
        {
            if (_session != null)
            {
                _client.Disconnect();
                _session = null;
            }
        }

        /// <summary>
        /// Logs a failed request with the action name and the server's error code and message.
        /// </summary>
        private static void LogError(string action, INError error)
        {
            Debug.LogErrorFormat("Nakama error when '{0}':\n'{1}' {2}", action, error.Code, error.Message);
        }

        /// <summary>
        /// Rejects the promise with a TimeoutException if it is still pending once its clock has
        /// run 5 time units through ExecuteActions; a promise that is already settled is left
        /// alone. The request itself is not cancelled.
        /// </summary>
        private static void HandleTimeout(Promise promise)
        {
            var clock = new Clock();
            clock.Reset(5);
            clock.OnClockExpired += () =>
            {
                if (promise.CurState == PromiseState.Pending)
                {
                    promise.Reject(new TimeoutException());
                }
            };
            clock.Unpause();

            // The clock stays in the list after it fires until ExecuteActions sees IsDone and
            // removes it.
            _timers.Add(clock);
        }

        /// <summary>
        /// Same as the overload above, for promises that carry a value.
        /// </summary>
        private static void HandleTimeout<T>(Promise<T> promise)
        {
            var clock = new Clock();
            clock.Reset(5);
            clock.OnClockExpired += () =>
            {
                if (promise.CurState == PromiseState.Pending)
                {
                    promise.Reject(new TimeoutException());
                }
            };
            clock.Unpause();

            _timers.Add(clock);
        }

        /// <summary>
        /// Turns a session from a login or a restore into a ready connection. The returned promise
        /// resolves only after the socket connects, the token is saved, the country is looked up,
        /// the profile is fetched and the name, avatar and location match the local save. Any
        /// failed step rejects it.
        /// </summary>
        private static IPromise NakamaSessionHandler(INSession session)
        {
            var promise = new Promise();
            try
            {
                // _session is set before connecting, but Connected stays false until _userId is
                // set in the callback, so the FetchSelf and update calls below find it true only
                // from there on.
                _session = session;
                _client.Connect(session, done =>
                {
                    // A failed connect rejects with a plain exception, and Connected stays false
                    // because _userId is never set.
                    if (!done)
                    {
                        Debug.Log("NakamaSessionHandler not done");
                        promise.Reject(new Exception());
                        return;
                    }

                    _userId = session.Id;
                    // Save session if it is fair
                    ObscuredPrefs.SetString(PrefNames.NakamaSessionKey, session.Token);
                    Debug.LogFormat("Nakama connected with token: {0}", session.Token);
                    // Check country code
                    string myCountryCode = "INT";
                    // The country is saved for SetLeaderboardValue, and a lookup error is only
                    // logged. Finally then runs FetchSelf either way, so the profile is fetched
                    // whether or not the country was found.
                    CountryDetector.Instance.GetCountryCode(false).Then(code =>
                    {
                        myCountryCode = code;
                        ObscuredPrefs.SetString(PrefNames.MyLastCountry, myCountryCode);
                    }).Catch(exception =>
                    {
                        Debug.LogWarning(exception.Message);
                    }).Finally(FetchSelf).Then(() =>
                    {
                        // Each of the three steps below sends an update only when the local value
                        // differs from the fetched profile. For example, a local name "Ann"
                        // against a server name "Anna" sends one name update, while equal values
                        // resolve at once without a request.
                        var localPlayerName = SaveSystem.Instance.GetLastSave().PlayerDisplayName;
                        if (!string.Equals(localPlayerName, Self.Fullname))
                        {
                            return UpdateDisplayName(localPlayerName);
                        }
                        return Promise.Resolved();
                    }).Then(() =>
                    {
                        // The avatar compared and sent is the SelectedAvatar of the last save,
                        // checked against the profile's avatar URL.
                        var localAvatarUrl = SaveSystem.Instance.GetLastSave().SelectedAvatar;
                        if (!string.Equals(localAvatarUrl, Self.AvatarUrl))
                        {
                            return UpdateAvatar(localAvatarUrl);
                        }
                        return Promise.Resolved();
                    }).Then(() =>
                    {
                        // Compared against the country found above, or INT if the lookup failed.
                        if (!string.Equals(myCountryCode, Self.Location))
                        {
                            return UpdateLocation(myCountryCode);
                        }
                        return Promise.Resolved();
                    }).Then(() =>
                    {
                        // Reached only when every update succeeded; any rejection earlier in the
                        // chain, FetchSelf's included, skips this and reaches the Catch that
                        // rejects the outer promise.
                        promise.Resolve();
                    }).Catch((e) => { promise.Reject(e); });
                });
                // The timeout starts with the connect request and covers the whole chain, so the
                // country, profile and update steps all share the same 5 units.
                HandleTimeout(promise);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("{0}\n{1}", e.Message, e.StackTrace);
            }
            return promise;
        }

        /// <summary>
        /// Logs in with a custom id and registers a new account under the same id when the server
        /// reports the user as unknown. When already connected it resolves at once and sends
        /// nothing.
        /// </summary>
        public static IPromise CustomLogin(string id)
        {
            Debug.LogFormat("Custom login with `{0}`", id);
            if (Connected)
            {
                return Promise.Resolved();
            }

            var promise = new Promise();
            var authenticateMessage = NAuthenticateMessage.Custom(id);
            // Both paths, login and register, end in NakamaSessionHandler, whose result settles
            // the returned promise.
            _client.Login(
                authenticateMessage, 
                session =>
                {
                    NakamaSessionHandler(session).Then(() =>
                    {
                        promise.Resolve();
                    }).Catch(exception =>
                    {
                        promise.Reject(exception);
                    });
                },
                error =>
                {
                    // Only UserNotFound leads to registration; every other login error rejects
                    // with a NakamaException wrapping the server error.
                    if (error.Code.Equals(ErrorCode.UserNotFound))
                    {
                        Debug.Log("Nakama user not found, register");
                        _client.Register(authenticateMessage,
                        session =>
                        {
                            NakamaSessionHandler(session).Then(() =>
                            {
                                promise.Resolve();
                            }).Catch(exception =>
                            {
                                promise.Reject(exception);
                            });
                        },
                        registerError =>
                        {
                            LogError("custom register", registerError);
                            promise.Reject(new NakamaException(registerError));
                        });
                    }
                    else
                    {
                        LogError("custom login", error);
                        promise.Reject(new NakamaException(error));
                    }
                });
            // This timeout covers login, register and session handling together, while
            // NakamaSessionHandler also sets its own.
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Tries the saved session token first and logs in by device id only when there is no token
        /// or it has expired. The device id is created once and stored, so later logins reach the
        /// same account.
        /// </summary>
        public static IPromise DeviceLogin()
        {
            if (Connected)
            {
                return Promise.Resolved();
            }
            var promise = new Promise();
            try
            {
                Debug.Log("Device login");
                var sessionKey = ObscuredPrefs.GetString(PrefNames.NakamaSessionKey);
                if (!string.IsNullOrEmpty(sessionKey))
                {
                    // The token comes from NakamaSessionHandler, which saves it on every
                    // successful connect.
                    var session = NSession.Restore(sessionKey);
                    Debug.LogFormat("Nakama session restored: {0}\nExpires at:{1}", sessionKey, session.ExpiresAt);
                    // An unexpired session skips the login request and returns the session
                    // handler's promise, not the one made above.
                    if (!session.HasExpired(DateTime.UtcNow))
                    {
                        return NakamaSessionHandler(session);
                    }
                }
                var deviceId = ObscuredPrefs.GetString(PrefNames.NakamaUsedId, string.Empty);
                // A new id is the whole seconds since the Unix epoch, a hyphen and a random GUID.
                // For example, 1000.6 seconds rounds to 1001 and gives "1001-" followed by the
                // GUID. It is saved before logging in, so a failed first login reuses it next
                // time.
                if (string.IsNullOrEmpty(deviceId))
                {
                    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var unixTime = Convert.ToInt32((DateTime.UtcNow - epoch).TotalSeconds);
                    var uuid = Guid.NewGuid().ToString();
                    deviceId = string.Format("{0}-{1}", unixTime, uuid);
                    ObscuredPrefs.SetString(PrefNames.NakamaUsedId, deviceId);
                }
                Debug.LogFormat("Nakama login with id '{0}'", deviceId);
                var authenticateMessage = NAuthenticateMessage.Device(deviceId);
                _client.Login(
                    authenticateMessage,
                    session =>
                    {
                        NakamaSessionHandler(session).Then(() =>
                        {
                            promise.Resolve();
                        }).Catch(exception =>
                        {
                            promise.Reject(exception);
                        });
                    },
                    error =>
                    {
                        // An unknown device is registered with the same message, which creates the
                        // account.
                        if (error.Code.Equals(ErrorCode.UserNotFound))
                        {
                            Debug.Log("Nakama user not found, register");
                            _client.Register(authenticateMessage,
                            session =>
                            {
                                NakamaSessionHandler(session).Then(() =>
                                {
                                    promise.Resolve();
                                }).Catch(exception =>
                                {
                                    promise.Reject(exception);
                                });
                            },
                            registerError =>
                            {
                                LogError("device register", registerError);
                                promise.Reject(new NakamaException(registerError));
                            });
                        }
                        else
                        {
                            LogError("device login", error);
                            promise.Reject(new NakamaException(error));
                        }
                    });
                HandleTimeout(promise);
            }
            catch (Exception e)
            {
                // A thrown exception is logged and also rejects the promise, so the caller sees
                // the failure at once.
                Debug.LogErrorFormat("{0}\n{1}", e.Message, e.StackTrace);
                promise.Reject(e);
            }

            return promise;
        }

        /// <summary>
        /// Logs in with the current Facebook access token; the SDK must be initialised and logged
        /// in, otherwise it rejects at once without sending a request.
        /// </summary>
        public static IPromise FacebookLogin()
        {
            if (Connected)
            {
                return Promise.Resolved();
            }

            if (!FB.IsInitialized)
            {
                return Promise.Rejected(new Exception("Fb is not inited"));
            }

            if (!FB.IsLoggedIn)
            {
                return Promise.Rejected(new Exception("Fb is not logged in"));
            }

            Debug.Log("FacebookLogin start");
            var promise = new Promise();
            // The token is read from the SDK at call time, and the same message is reused if
            // registration is needed.
            var loginWithFbMessage = NAuthenticateMessage.Facebook(AccessToken.CurrentAccessToken.TokenString);
            _client.Login(
                loginWithFbMessage,
                session =>
                {
                    NakamaSessionHandler(session).Then(() =>
                    {
                        promise.Resolve();
                    }).Catch(exception =>
                    {
                        promise.Reject(exception);
                    });
                },
                error =>
                {
                    if (error.Code.Equals(ErrorCode.UserNotFound))
                    {
                        Debug.Log("Nakama user not found, register");
                        _client.Register(loginWithFbMessage,
                            session =>
                            {
                                NakamaSessionHandler(session).Then(() =>
                                {
                                    promise.Resolve();
                                }).Catch(exception =>
                                {
                                    promise.Reject(exception);
                                });
                            },
                            registerError =>
                            {
                                LogError("fb register", registerError);
                                promise.Reject(new NakamaException(registerError));
                            });
                    }
                    else
                    {
                        LogError("fb login", error);
                        promise.Reject(new NakamaException(error));
                    }
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Chooses Facebook login when the Facebook SDK reports a logged-in user and device login
        /// otherwise; the request methods below and both handlers in Init rely on it to reconnect.
        /// </summary>
        public static IPromise AutoLogin()
        {
            return FB.IsLoggedIn ? FacebookLogin() : DeviceLogin();
        }

        /// <summary>
        /// Rejects at once with NoInternetError when not connected instead of logging in. On
        /// success the fetched profile replaces Self.
        /// </summary>
        public static IPromise FetchSelf()
        {
            Debug.Log("FetchSelf start");
            if (!Connected)
            {
                return Promise.Rejected(new Exception(NoInternetError));
            }

            var promise = new Promise();
            var fetchSelfMessage = NSelfFetchMessage.Default();
            _client.Send(
                fetchSelfMessage,
                self =>
                {
                    Debug.Log("Fetch self complete");
                    Self = self;
                    promise.Resolve();
                },
                error =>
                {
                    LogError("Fetch self", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        public static IPromise UpdateDisplayName(string playerDisplayName)
        {
            Debug.LogFormat("Start update username to: {0}", playerDisplayName);
            // The flag is cleared before anything else and set only when the server confirms, so
            // it stays false after a failure, a timeout or a failed login.
            ObscuredPrefs.SetBool(PrefNames.CloudNameUpdated, false);
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                // If AutoLogin fails, the returned promise rejects with the login error; after a
                // successful login the call repeats in full, flag clearing included.
                return AutoLogin().Then(() => UpdateDisplayName(playerDisplayName));
            }
            var promise = new Promise();
            var selfUpdateMessage = new NSelfUpdateMessage.Builder()
                .Fullname(playerDisplayName)
                .Build();
            _client.Send(
                selfUpdateMessage,
                (done) =>
                {
                    ObscuredPrefs.SetBool(PrefNames.CloudNameUpdated, true);
                    Debug.Log("Display name update success");
                    promise.Resolve();
                },
                error =>
                {
                    LogError("UpdateDisplayName", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        public static IPromise UpdateAvatar(string selectedAvatar)
        {
            Debug.LogFormat("Start update avatar to: {0}", selectedAvatar);
            // Same flag handling as UpdateDisplayName, using CloudAvatarUpdated.
            ObscuredPrefs.SetBool(PrefNames.CloudAvatarUpdated, false);
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => UpdateAvatar(selectedAvatar));
            }
            var promise = new Promise();
            var selfUpdateMessage = new NSelfUpdateMessage.Builder()
                .AvatarUrl(selectedAvatar)
                .Build();
            _client.Send(
                selfUpdateMessage,
                (done) =>
                {
                    Debug.Log("Avatar update success");
                    ObscuredPrefs.SetBool(PrefNames.CloudAvatarUpdated, true);
                    promise.Resolve();
                },
                error =>
                {
                    LogError("UpdateAvatar", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Writes the Facebook id into the profile metadata, where LoadFriends reads it back for
        /// each friend; an empty id writes an empty JSON object instead.
        /// </summary>
        public static IPromise UpdateFacebookMetadata(string fbId)
        {
            Debug.Log("Start updating facebook metadata");
            // Checked before connecting, so without a Facebook login nothing is sent and no login
            // is tried.
            if (!FB.IsLoggedIn)
            {
                return Promise.Rejected(new Exception("NoFbLogin"));
            }
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => UpdateFacebookMetadata(fbId));
            }
            var promise = new Promise();
            var json = new CloudUserMetadata(fbId).ToJson();
            var selfUpdateMessage = new NSelfUpdateMessage.Builder()
                .Metadata(string.IsNullOrEmpty(fbId) ? "{}" : json)
                .Build();
            _client.Send(
                selfUpdateMessage,
                done =>
                {
                    Debug.LogFormat("facebook metadata updated: {0}", done);
                    // The id is stored locally only after the server accepts it, and an empty id
                    // is stored as well.
                    ObscuredPrefs.SetString(PrefNames.FacebookId, fbId);
                    promise.Resolve();
                },
                error =>
                {
                    LogError("UpdateFacebookMetadata", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Sets the profile location; the session handler calls it with the detected country.
        /// Unlike the name and avatar updates, no flag records the outcome.
        /// </summary>
        public static IPromise UpdateLocation(string location)
        {
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => UpdateLocation(location));
            }
            Debug.Log("Location update start");
            var promise = new Promise();
            var selfUpdateMessage = new NSelfUpdateMessage.Builder()
                .Location(location)
                .Build();
            _client.Send(
                selfUpdateMessage,
                done =>
                {
                    Debug.Log("Location update success");
                    promise.Resolve();
                },
                error =>
                {
                    LogError("UpdateLocation", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        public static IPromise SetLeaderboardValue(string leaderboardId, long value, string displayName, string avatar)
        {
            // Uses the country the session handler saved, or INT if none has been saved yet.
            var lastCountry = ObscuredPrefs.GetString(PrefNames.MyLastCountry, "INT");

            return SetLeaderboardValue(leaderboardId, value, displayName, avatar, lastCountry);
        }

        public static IPromise SetLeaderboardValue(string leaderboardId, long value, string displayName, string avatar, string location)
        {
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => SetLeaderboardValue(leaderboardId, value, displayName, avatar, location));
            }
            Debug.LogFormat("Senging prestige: {0} from `{1}`:`{2}`", value, displayName, avatar);
            var promise = new Promise();
            // The value is written as a best score with the location, and the display name and
            // avatar go into the record's metadata as JSON.
            var updateLeaderboard = new NLeaderboardRecordWriteMessage.Builder(leaderboardId)
                .Best(value)
                .Location(location)
                .Metadata(new CloudLeaderboardMetadata(displayName, avatar).ToJson())
                .Build();
            _client.Send(
                updateLeaderboard,
                result =>
                {
                    Debug.Log("Prestige send to leaderboard success");
                    promise.Resolve();
                },
                error =>
                {
                    LogError("UpdateLeaderboard", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Lists up to two pages of records. The limit is capped at 100, so 250 becomes 100, and a
        /// non-empty owners list restricts the records to those users.
        /// </summary>
        public static IPromise<List<LeaderboardData>> LoadLeaderboard(string leaderboardId, int limit, List<string> owners, bool isPrestige)
        {
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => LoadLeaderboard(leaderboardId, limit, owners, isPrestige));
            }
            Debug.Log("LoadLeaderboard start");
            var maxLimit = Mathf.Min(limit, 100);
            var promise = new Promise<List<LeaderboardData>>();
            var leaderboard = new List<LeaderboardData>();
            var messageBuilder = new NLeaderboardRecordsListMessage.Builder(leaderboardId);
            var leaderboardRequest = (owners != null && owners.Count > 0) 
                ? messageBuilder.Limit(maxLimit).FilterByOwnerIds(owners).Build()
                : messageBuilder.Limit(maxLimit).Build();
            _client.Send(
                leaderboardRequest,
                result =>
                {
                    foreach (var record in result.Results)
                    {
                        leaderboard.Add(new LeaderboardData(record, isPrestige));
                    }

                    // A second page is requested only when the first was full at exactly 100
                    // records and a cursor came back, so any limit below 100 stops after one page.
                    // It comes from the same builder, which holds the limit and any owner filter,
                    // and a failure on it still resolves with the first page.
                    if (result.Cursor != null && result.Results.Count == 100)
                    {
                        Debug.Log("Load second page");
                        var cursorRequest = messageBuilder.Cursor(result.Cursor).Build();
                        _client.Send(
                            cursorRequest,
                            cursorResult =>
                            {
                                foreach (var record in cursorResult.Results)
                                {
                                    leaderboard.Add(new LeaderboardData(record, isPrestige));
                                }

                                promise.Resolve(leaderboard);
                            },
                            cursorError =>
                            {
                                LogError("Load second leaderboard page", cursorError);
                                promise.Resolve(leaderboard);
                            });
                    }
                    else
                    {
                        Debug.Log("Loaded one page");
                        promise.Resolve(leaderboard);
                    }
                },
                error =>
                {
                    LogError("Load first leaderboard page", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Resolves with the player's own record on this board, or with null when the player has
        /// none.
        /// </summary>
        public static IPromise<LeaderboardData> LoadMeInLeaderboard(string leaderboardId, bool isPrestige)
        {
            // The request names the player, so when offline it is built only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => LoadMeInLeaderboard(leaderboardId, isPrestige));
            }
            var promise = new Promise<LeaderboardData>();
            var messageBuilder = new NLeaderboardRecordsListMessage.Builder(leaderboardId);
            var leaderboardRequest = messageBuilder
                .FilterByOwnerIds(new List<string> {_userId})
                .Build();
            _client.Send(
                leaderboardRequest,
                result =>
                {
                    Debug.LogFormat("LoadMeInLeaderboard complete, count: {0}", result.Results.Count);
                    var leaderboard = new List<LeaderboardData>();
                    foreach (var record in result.Results)
                    {
                        leaderboard.Add(new LeaderboardData(record, isPrestige));
                    }
                    // _userId is not null here because Connected was checked, and the first record
                    // with a matching user id is taken.
                    var me = leaderboard.Find(record => _userId.Equals(record.UserId));
                    if (me != null)
                    {
                        me.Place = -1;
                    }
                    promise.Resolve(me);
                },
                error =>
                {
                    LogError("LoadMeInLeaderboard", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Loads the friend list, then the board restricted to those friends, and resolves with the
        /// friends rather than the records, each friend's Prestige set from its record.
        /// </summary>
        public static IPromise<List<FbUser>> LoadFriendsLeaderboard(string leaderboardId, bool isPrestige)
        {
            Debug.Log("LoadFriendsLeaderboard start");
            List<FbUser> friendsData = null;
            return LoadFriends().Then(friends =>
            {
                Debug.LogFormat("LoadFriendsLeaderboard count: {0}", friends.Count);
                friendsData = friends;
                // With no friends, no board request is sent and an empty list of records passes to
                // the next step.
                if (friends.Count == 0)
                {
                    return Promise<List<LeaderboardData>>.Resolved(new List<LeaderboardData>());
                }
                var owners = new List<string>();
                foreach (var friend in friends)
                {
                    owners.Add(friend.NakamaId);
                }
                // The limit is the friend count held between 10 and 100, so 3 friends ask for 10
                // records and 150 friends for 100.
                return LoadLeaderboard(leaderboardId, Mathf.Clamp(friends.Count, 10, 100), owners, isPrestige);
            }).Then(leaderboard =>
            {
                Debug.LogFormat("LoadFriendsLeaderboard rows: {0}", leaderboard.Count);
                for (int i = 0; i < leaderboard.Count; i++)
                {
                    var record = leaderboard[i];
                    // Records are matched to friends by server user id. A friend with no record
                    // keeps whatever Prestige it had, and a record's display name fills in only an
                    // empty friend name.
                    var index = friendsData.FindIndex(user => user.NakamaId.Equals(record.UserId));
                    if (index != -1)
                    {
                        if (string.IsNullOrEmpty(friendsData[index].Name))
                        {
                            friendsData[index].Name = record.DisplayName;
                        }

                        friendsData[index].Prestige = record.Score;
                    }
                }
                return friendsData;
            });
        }

        /// <summary>
        /// Returns only entries whose state is Friend, each with the Facebook id read from that
        /// friend's profile metadata.
        /// </summary>
        public static IPromise<List<FbUser>> LoadFriends()
        {
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => LoadFriends());
            }
            var promise = new Promise<List<FbUser>>();
            var message = NFriendsListMessage.Default();
            _client.Send(message,
                friendsResponse =>
                {
                    Debug.LogFormat("Nakama friends loaded\nCount: {0}", friendsResponse.Results.Count);
                    var list = new List<FbUser>();
                    foreach (var result in friendsResponse.Results)
                    {
                        if (result.State == FriendState.Friend)
                        {
                            var metadata = CloudUserMetadata.FromJson(result.Metadata);
                            var friend = new FbUser
                            {
                                NakamaId = result.Id,
                                FacebookId = metadata.FacebookId,
                                Name = result.Fullname,
                            };
                            list.Add(friend);
                        }
                    }
                    promise.Resolve(list);
                },
                friendsRequestError =>
                {
                    LogError("LoadFriends", friendsRequestError);
                    promise.Reject(new NakamaException(friendsRequestError));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Links the current Facebook token to the logged-in account; a false result from the
        /// server rejects with a generic exception.
        /// </summary>
        public static IPromise LinkFacebook()
        {
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => LinkFacebook());
            }
            Debug.Log("LinkFacebook start");
            var promise = new Promise();
            var linkFacebookMessage = NSelfLinkMessage.Facebook(AccessToken.CurrentAccessToken.TokenString);
            _client.Send(
                linkFacebookMessage,
                done =>
                {
                    if (done)
                    {
                        Debug.Log("Facebook Link Success");
                        promise.Resolve();
                    }
                    else
                    {
                        Debug.Log("Facebook Link Unknown Error");
                        promise.Reject(new Exception("Facebook Link Unknown Error"));
                    }
                },
                linkError =>
                {
                    LogError("LinkFacebook", linkError);
                    promise.Reject(new NakamaException(linkError));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Links a device id to the logged-in account and treats the server's result the same way
        /// LinkFacebook does.
        /// </summary>
        public static IPromise LinkDevice(string deviceId)
        {
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => LinkDevice(deviceId));
            }
            Debug.Log("LinkDevice start");
            var promise = new Promise();
            var linkDeviceMessage = NSelfLinkMessage.Device(deviceId);
            _client.Send(
                linkDeviceMessage,
                done =>
                {
                    if (done)
                    {
                        Debug.Log("LinkDevice Success");
                        promise.Resolve();
                    }
                    else
                    {
                        Debug.Log("LinkDevice Unknown Error");
                        promise.Reject(new Exception("LinkDevice Unknown Error"));
                    }
                },
                linkError =>
                {
                    LogError("LinkDevice", linkError);
                    promise.Reject(new NakamaException(linkError));
                });
            HandleTimeout(promise);
            return promise;
        }

        public static IPromise UnlinkFacebook()
        {
            Debug.Log("UnlinkFb start");
            var promise = new Promise();
            // With no fetched profile the call resolves at once and sends nothing; this check
            // comes before the connection check, so it never starts a login.
            if (Self == null)
            {
                promise.Resolve();
                return promise;
            }
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => UnlinkFacebook());
            }
            // The Facebook id to unlink comes from the last fetched profile.
            var unlinkFacebookMessage = NSelfUnlinkMessage.Facebook(Self.FacebookId);
            _client.Send(
                unlinkFacebookMessage,
                done =>
                {
                    if (done)
                    {
                        Debug.Log("UnlinkFb Success");
                        promise.Resolve();
                    }
                    else
                    {
                        Debug.Log("UnlinkFb Unknown Error");
                        promise.Reject(new Exception("UnlinkFb Unknown Error"));
                    }
                },
                unlinkError =>
                {
                    LogError("UnlinkFb", unlinkError);
                    promise.Reject(new NakamaException(unlinkError));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Writes one value under the given bucket, collection and record; the list returned by the
        /// server is not read.
        /// </summary>
        public static IPromise WriteBucketValue(string bucket, string collection, string record, string value)
        {
            // A request sent while offline is lost, so it is sent only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => WriteBucketValue(bucket, collection, record, value));
            }
            Debug.Log("Write to cloud storage start");
            var promise = new Promise();
            var storageWriteMessage = new NStorageWriteMessage.Builder()
                .Write(bucket, collection, record, value)
                .Build();
            _client.Send(storageWriteMessage, 
                list =>
                {
                    Debug.Log("Write to cloud storage success");
                    promise.Resolve();
                },
                error =>
                {
                    LogError("WriteBucketValue", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }

        /// <summary>
        /// Fetches the record owned by the player and resolves with its value, or with an empty
        /// string when no result carries that record name; if several match, the last one wins.
        /// </summary>
        public static IPromise<string> ReadBucketValue(string bucket, string collection, string record)
        {
            // The request names the player, so when offline it is built only after the login.
            if (!Connected)
            {
                return AutoLogin().Then(() => ReadBucketValue(bucket, collection, record));
            }
            Debug.Log("Read cloud storage start");
            var promise = new Promise<string>();
            var storageFetchMessage = new NStorageFetchMessage.Builder()
                .Fetch(bucket, collection, record, _userId)
                .Build();
            _client.Send(storageFetchMessage,
                storageData =>
                {
                    Debug.Log("Read cloud storage success");
                    var value = string.Empty;
                    foreach (var storageDatum in storageData.Results)
                    {
                        if (string.Equals(storageDatum.Record, record))
                        {
                            value = storageDatum.Value;
                        }
                    }

                    promise.Resolve(value);
                },
                error =>
                {
                    LogError("ReadBucketValue", error);
                    promise.Reject(new NakamaException(error));
                });
            HandleTimeout(promise);
            return promise;
        }
    }
}
