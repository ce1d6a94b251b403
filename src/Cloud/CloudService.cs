/*
 * Connects the game to Facebook and a Nakama backend. On start it initializes the Facebook SDK,
 * then the Nakama client, logs in, and checks whether a cloud save from another device is waiting.
 * It keeps the prestige leaderboard and the per-location tower leaderboards current: prestige goes
 * out on a repeating 60-second clock and on pause or focus loss, and a tower best goes out on game
 * over. Facebook login runs SDK login, then a Graph /me lookup, then linking of the Facebook
 * account to the Nakama user, with a fallback login as the Facebook account when it is linked
 * elsewhere. Update drives NakamaClient.ExecuteActions, the avatar download timeouts and the
 * prestige clock each frame. The static Facebook id and avatar timer list are shared by the static
 * helpers and the instance callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Enums;
using Events;
using Facebook.Unity;
using Gamelogic.Extensions;
using Nakama;
using RSG;
using Saves;
using UI;
using UI.SaveSettings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Button = UnityEngine.UI.Button;

namespace Cloud
{
    /// <summary>
    /// Lives for the whole app as a persistent singleton that reacts to Unity lifecycle callbacks
    /// and game events; most public entry points are static and return RSG promises that callers
    /// chain on.
    /// </summary>
    public class CloudService : PersistentSingleton<CloudService>
    {
        /// <summary>
        /// Set only once Start's Facebook init promise resolves, so the focus and pause handlers
        /// leave the first Nakama login to Start.
        /// </summary>
        private bool _started;

        /// <summary>
        /// Cached Facebook user id, read from prefs in OnEnable and replaced after a Graph /me
        /// lookup; static so the static login helpers can write it.
        /// </summary>
        private static string _fbId = string.Empty;
        
        /// <summary>
        /// Maps a location name to its tower leaderboard id. The tower load and send methods reject
        /// with ArgumentException for any location missing here instead of throwing.
        /// </summary>
        private static readonly Dictionary<string, string> TowerLeaderboardsIds = new Dictionary<string, string>
        {
            {"Megapolis", "e231f8d0-b9c9-4eea-a100-b03feec3ab00"},
            {"Island", "3866aaee-d8bc-4fa5-a601-585bfe947e5d"},
            {"Egypt", "f1d2d7a9-487e-4c6c-a765-edc20ce7e931"},
            {"Italy", "dcdd0242-7af2-4a14-b592-15b0cfc70c58"},
            {"Future", "a45103a4-8851-41e6-ab06-79626cb44b09"},
        };

        /// <summary>
        /// Returns the cached id only while the SDK reports a logged-in user, and an empty string
        /// otherwise, even when an id is still cached.
        /// </summary>
        public static string FacebookId => FB.IsLoggedIn ? _fbId : string.Empty;

        /// <summary>
        /// Kept so OnDisable removes the listeners from the same manager OnEnable registered them
        /// on.
        /// </summary>
        private EventManager _eventManager;
        
        /// <summary>
        /// Nakama init and auto-login wait for the Facebook SDK, so CheckOnlineSaves runs with the
        /// Facebook state known. If InitFacebook rejects, the Then body is skipped and _started
        /// stays false. The prestige clock is armed regardless of Facebook.
        /// </summary>
        private void Start()
        {
            InitFacebook().Then(() =>
            {
                NakamaClient.Init();
                NakamaClient.AutoLogin().Then(CheckOnlineSaves);
                _started = true;
            });
            
            _prestigeSendingTimer = new Clock();
            // On expiry the handler sends prestige if it changed, then rearms and unpauses the
            // clock, giving a repeating 60-second period that only advances while Update ticks it.
            _prestigeSendingTimer.OnClockExpired += () =>
            {
                CheckPrestigeSending();
                _prestigeSendingTimer.Reset(PrestigeSendingSec);
                _prestigeSendingTimer.Unpause();
            };
            // First arming; later periods are rearmed by the expiry handler above.
            _prestigeSendingTimer.Reset(PrestigeSendingSec);
            _prestigeSendingTimer.Unpause();
        }

        /// <summary>
        /// Each frame advances the Nakama client, every pending avatar timeout and the prestige
        /// clock by the frame time.
        /// </summary>
        private void Update()
        {
            NakamaClient.ExecuteActions(Time.deltaTime);
            // The list is copied before iterating so the loop is unaffected if a timer's callback
            // changes the list.
            foreach (var timer in AvatarTimers.ToArray())
            {
                timer.Update(Time.deltaTime);
            }
            // Expired timers are removed after the loop rather than inside it.
            AvatarTimers.RemoveAll(timer => timer.IsDone);
            if (null != _prestigeSendingTimer)
            {
                _prestigeSendingTimer.Update(Time.deltaTime);
            }
        }

        /// <summary>
        /// On regaining focus after Start, re-initializes the Nakama client and logs in again, then
        /// checks the cloud save only when Facebook is logged in and the active scene is named
        /// Location. On losing focus it sends prestige if it changed.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus && _started)
            {
                new Promise<bool>((resolve, reject) =>
                    {
                        NakamaClient.Init();
                        resolve(false);
                    })
                    .Then(connected => !connected ? NakamaClient.AutoLogin() : Promise.Resolved())
                    .Then(() => FB.IsLoggedIn && SceneManager.GetActiveScene().name == "Location" ? CheckOnlineSaves() : Promise.Resolved());
            }
            if (!hasFocus)
            {
                CheckPrestigeSending();
            }
        }

        /// <summary>
        /// Resuming re-runs Facebook init and the Nakama login without checking cloud saves, and
        /// pausing sends prestige. Both are skipped until Start's chain has set _started.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus && _started)
            {
                InitFacebook()
                    .Then(() =>
                    {
                        NakamaClient.Init();
                        NakamaClient.AutoLogin();
                    });
            }
            if (pauseStatus && _started)
            {
                CheckPrestigeSending();
            }
        }

        private void OnApplicationQuit()
        {
            NakamaClient.Disconnect();
        }

        /// <summary>
        /// Restores the cached Facebook id before any login, so FacebookId can answer at once for a
        /// logged-in user. It also subscribes to the events that change leaderboard names, avatars
        /// and scores.
        /// </summary>
        private void OnEnable()
        {
            _fbId = ObscuredPrefs.GetString(PrefNames.FacebookId, string.Empty);
            
            _eventManager = PersistentSingleton<EventManager>.Instance;
            
            _eventManager.AddListener<AvatarSelectEvent>(OnAvatarSelected);
            _eventManager.AddListener<DisplayNameChanged>(OnDisplayNameChanged);
            _eventManager.AddListener<GameOverEvent>(OnGameOver);
            _eventManager.AddListener<FacebookLoginSuccess>(OnFacebookLogin);
        }

        /// <summary>
        /// Removes the same four listeners, so a disabled service stops reacting to these events.
        /// </summary>
        private void OnDisable()
        {
            _eventManager.RemoveListener<AvatarSelectEvent>(OnAvatarSelected);
            _eventManager.RemoveListener<DisplayNameChanged>(OnDisplayNameChanged);
            _eventManager.RemoveListener<GameOverEvent>(OnGameOver);
            _eventManager.RemoveListener<FacebookLoginSuccess>(OnFacebookLogin);
        }

        /// <summary>
        /// Pushes the new avatar to the Nakama account, then resends leaderboard entries so they
        /// carry it too.
        /// </summary>
        private void OnAvatarSelected(AvatarSelectEvent e)
        {
            NakamaClient.UpdateAvatar(e.AvatarData.SystemName);
            
            UpdateLeaderboardsMetadata();
        }

        /// <summary>
        /// Pushes the new name to the Nakama account, then resends leaderboard entries so they
        /// carry it too.
        /// </summary>
        private void OnDisplayNameChanged(DisplayNameChanged e)
        {
            NakamaClient.UpdateDisplayName(e.NewName);
            
            UpdateLeaderboardsMetadata();
        }
        
        /// <summary>
        /// Submits the tower height for the current location when it beats the best already sent
        /// this month. The score is the tower count minus one, so a tower of 11 pieces scores 10.
        /// </summary>
        private void OnGameOver(GameOverEvent e)
        {
            var location = PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name;
            var lastSendedTopKey = PrefNames.LastSendedTowerTop(location);
            var lastSendedMonthKey = PrefNames.LastSendedTowerTopDate(location);
            var now = DateTime.UtcNow;
            var nowMonth = $"{now.Month}_{now.Year}";
            // The stored month is "month_year" in UTC. When it differs from now, the stored best
            // is deleted, so the first result of a new month is sent even if it is lower than last
            // month's.
            var lastMonth = ObscuredPrefs.GetString(lastSendedMonthKey, string.Empty);
            // An empty stored month means nothing was sent yet for this location, and the best key
            // is left alone.
            if (!string.IsNullOrEmpty(lastMonth) && !string.Equals(nowMonth, lastMonth))
            {
                ObscuredPrefs.DeleteKey(lastSendedTopKey);
            }
            var currentScore = e.Tower.Count - 1;
            // A missing key reads as 0, so any score of 1 or more is sent and a score of 0 is not.
            var lastTopScore = ObscuredPrefs.GetInt(lastSendedTopKey, 0);
            if (currentScore > lastTopScore)
            {
                var save = PersistentSingleton<SaveSystem>.Instance.GetLastSave();
                // The best and the month are stored only after the send resolves. A failed send
                // leaves the old best in place, and the next game over that beats it tries again.
                SendTowerBestResult(currentScore, location, save.PlayerDisplayName, save.SelectedAvatar)
                    .Then(() =>
                    {
                        ObscuredPrefs.SetInt(lastSendedTopKey, currentScore);
                        ObscuredPrefs.SetString(lastSendedMonthKey, nowMonth);
                    });
            }
        }

        /// <summary>
        /// Resends leaderboard entries once Facebook login has finished.
        /// </summary>
        private void OnFacebookLogin(FacebookLoginSuccess e)
        {
            UpdateLeaderboardsMetadata();
        }

        /// <summary>
        /// Resends the current prestige with the save's name and avatar, then, after that succeeds,
        /// each unlocked, visible location's stored monthly tower best. If the prestige send
        /// rejects, no tower entries are sent.
        /// </summary>
        private void UpdateLeaderboardsMetadata()
        {
            var save = PersistentSingleton<SaveSystem>.Instance.GetLastSave();
            var scoreSystem = PersistentSingleton<ScoreSystem>.Instance;
            SendTopPrestige(scoreSystem.AllCrowns, save.PlayerDisplayName, save.SelectedAvatar)
                .Then(() =>
                {
                    foreach (var location in scoreSystem.LocationsList.Locations.Array)
                    {
                        if (!location.Unlocked || location.Hidden)
                        {
                            continue;
                        }

                        // Resends the stored monthly best just to carry the new name and avatar.
                        // A location with none stored, or one stored in an earlier month, has
                        // nothing to carry.
                        var currentScore = ObscuredPrefs.GetInt(PrefNames.LastSendedTowerTop(location.Name), 0);
                        var sentMonth = ObscuredPrefs.GetString(PrefNames.LastSendedTowerTopDate(location.Name), string.Empty);
                        if (currentScore == 0 || sentMonth != $"{DateTime.UtcNow.Month}_{DateTime.UtcNow.Year}")
                        {
                            continue;
                        }
                        // Tower sends are not awaited; each settles on its own, and one failure
                        // does not stop the loop.
                        SendTowerBestResult(currentScore, location.Name, save.PlayerDisplayName, save.SelectedAvatar);
                    }
                });
        }
        
        /// <summary>
        /// Resolves once the SDK is initialized and the activation call has been made, initializing
        /// first if needed. It rejects when the SDK's init callback still finds it uninitialized.
        /// ActivateApp runs on both paths, so every resume through OnApplicationPause makes the
        /// call.
        /// </summary>
        private static IPromise InitFacebook()
        {
            Promise promise = new Promise();
            if (!FB.IsInitialized)
            {
                FB.Init(() =>
                {
                    if (!FB.IsInitialized)
                    {
                        Debug.LogWarning("Failed to Initialize the Facebook SDK");
                        promise.Reject(new Exception("Failed to Initialize the Facebook SDK"));   
                    }
                    else
                    {
                        FB.ActivateApp();
                        promise.Resolve();
                    }
                });
            }
            else
            {
                FB.ActivateApp();
                promise.Resolve();
            }

            return promise;
        }
        
        /// <summary>
        /// Resolves true when the user cancels the Facebook dialog and false when login and Nakama
        /// linking succeed; other errors reject. The chain is SDK login, /me lookup for the id, a
        /// Nakama metadata update when the id changed, then linking. The returned promise is
        /// settled by NakamaFacebookLink or by the Catch, not by the chain's own result.
        /// </summary>
        public static IPromise<bool> FacebookLogin()
        {
            var promise = new Promise<bool>();
            FbLogin()
                .Then(GetFbMe)
                .Then(meResult =>
                {
                    // The id from /me replaces the static id before the comparison below.
                    _fbId = meResult.ResultDictionary["id"].ToString();
                    // Metadata is sent when no id was stored or the stored id differs; otherwise
                    // the chain goes on with an already resolved promise.
                    var oldId = ObscuredPrefs.GetString(PrefNames.FacebookId, string.Empty);
                    if (string.IsNullOrEmpty(oldId) || !string.Equals(oldId, _fbId))
                    {
                        return NakamaClient.UpdateFacebookMetadata(_fbId);
                    }

                    return Promise.Resolved();
                })
                .Then(() => { NakamaFacebookLink(promise); })
                .Catch(e =>
                {
                    // The message is the one FbLogin rejects with on cancel, so a cancel becomes a
                    // normal true result instead of an error.
                    if (string.Equals(e.Message, FbUserCancelled))
                    {
                        promise.Resolve(true);
                    }
                    else
                    {
                        promise.Reject(e);
                    }
                });
            return promise;
        }
        
        /// <summary>
        /// Rejects with "NeedFbLogin" when no user is logged in. Otherwise it queries the Graph /me
        /// node and resolves with the raw result, or rejects with the response's error text.
        /// </summary>
        private static IPromise<IGraphResult> GetFbMe()
        {
            var promise = new Promise<IGraphResult>();
            if (!FB.IsInitialized)
            {
                InitFacebook();
            }

            if (!FB.IsLoggedIn)
            {
                promise.Reject(new Exception("NeedFbLogin"));
                return promise;
            }

            Debug.Log("fb/me start");
            FB.API("/me", HttpMethod.GET, meResult =>
            {
                Debug.Log("fb/me complete");
                if (!string.IsNullOrEmpty(meResult.Error))
                {
                    Debug.LogErrorFormat("Fb Me error: {0}", meResult.Error);
                    promise.Reject(new Exception(meResult.Error));
                }
                else
                {
                    promise.Resolve(meResult);
                }
            });
            return promise;
        }

        /// <summary>
        /// Rejection message that marks a user cancel; FacebookLogin compares failure messages
        /// against it.
        /// </summary>
        public const string FbUserCancelled = "Cancelled";
        /// <summary>
        /// Rejects at once with the client's no-internet message when Nakama is not connected,
        /// before any dialog is shown. Otherwise it requests the three read permissions and
        /// resolves when the SDK reports a logged-in user.
        /// </summary>
        private static IPromise FbLogin()
        {
            if (!FB.IsInitialized)
            {
                InitFacebook();
            }
            var promise = new Promise();
            if (!NakamaClient.Connected)
            {
                promise.Reject(new Exception(NakamaClient.NoInternetError));
                return promise;
            }
            
            Debug.Log("Facebook login start");
            var permissions = new List<string>(){"public_profile", "email", "user_friends"};
            FB.LogInWithReadPermissions(permissions, fbLoginResult =>
            {
                // Success is judged by FB.IsLoggedIn, not by the result fields. A cancel becomes
                // the FbUserCancelled message, and other failures keep the SDK's error text.
                if (!FB.IsLoggedIn)
                {
                    Debug.LogErrorFormat("FB Login error: {0}", fbLoginResult.Error);
                    if (fbLoginResult.Cancelled)
                    {
                        promise.Reject(new Exception(FbUserCancelled));
                    }
                    else
                    {
                        promise.Reject(new Exception(fbLoginResult.Error));
                    }
                }
                else
                {
                    Debug.Log("Facebook login success");
                    promise.Resolve();
                }
            });
            return promise;
        }

        /// <summary>
        /// Makes the Nakama user carry the current Facebook id and settles the caller's promise. It
        /// fetches the Nakama user first, then links when no Facebook id is set, does nothing when
        /// the id already matches, and otherwise unlinks and links again.
        /// </summary>
        private static IPromise NakamaFacebookLink(Promise<bool> promise)
        {
            Debug.Log("NakamaFacebookLink start");
            // Success path shared by direct linking and the fallback login. It raises
            // FacebookLoginSuccess, which makes this service resend leaderboard entries, then
            // checks for a cloud save from another device and resolves false.
            Action linked = () =>
            {
                PersistentSingleton<EventManager>.Instance.TriggerEvent(new FacebookLoginSuccess());
                Debug.Log("Facebook linked");
                CheckOnlineSaves();
                promise.Resolve(false);
            };
            // Starting from a resolved promise lets a FetchSelf failure reach the Catch below,
            // like failures from every later step.
            return new Promise((resolve, reject) => { resolve(); })
            .Then(NakamaClient.FetchSelf).Then(() => 
            {
                if (string.IsNullOrEmpty(NakamaClient.Self.FacebookId))
                {
                    return NakamaClient.LinkFacebook();
                }
            
                if (string.Equals(_fbId, NakamaClient.Self.FacebookId))
                {
                    // nothing to do
                    return Promise.Resolved();
                }
                return NakamaClient.UnlinkFacebook().Then(NakamaClient.LinkFacebook);
            })
            .Then(linked)
            .Catch(exception =>
            {
                // UserLinkInuse means the Facebook account already belongs to another Nakama user.
                // The client then disconnects and logs in as that user, reusing the success path.
                if (exception is NakamaException nakamaException 
                    && nakamaException.NError.Code == ErrorCode.UserLinkInuse)
                {
                    NakamaClient.Disconnect();
                    NakamaClient.FacebookLogin()
                        .Then(linked)
                        .Catch(linkException =>
                        {
                            if (linkException is NakamaException nakamaLinkException)
                                Debug.LogErrorFormat("Facebook link {0}:{1}", nakamaLinkException.NError.Code,
                                    nakamaLinkException.NError.Message);
                            // If the fallback fails too, autosave is turned off and Facebook is
                            // logged out, which falls back to a device login. The caller is
                            // rejected with the original link error, not the login error.
                            ObscuredPrefs.SetBool(PrefNames.AutosaveEnabled, false);
                            FacebookLogout();
                            promise.Reject(exception);
                        });
                }
                else
                {
                    // Any other link error ends the same way: autosave off, logout, and rejection.
                    ObscuredPrefs.SetBool(PrefNames.AutosaveEnabled, false);
                    FacebookLogout();
                    promise.Reject(exception);
                }
            });
        }

        /// <summary>
        /// Logs out of Facebook and drops the Nakama connection. It returns the device login
        /// promise so callers can wait for the fallback account.
        /// </summary>
        public static IPromise FacebookLogout()
        {
            FB.LogOut();
            NakamaClient.Disconnect();
            // The stored session may be the Facebook account's, so the device id logs in instead.
            ObscuredPrefs.DeleteKey(PrefNames.NakamaSessionKey);
            return NakamaClient.DeviceLogin();
        }

        /// <summary>
        /// A missing SDK init or a missing login only starts that step and returns. The invite
        /// dialog therefore opens only on a call made once the SDK is initialized and a user is
        /// logged in.
        /// </summary>
        public void InviteFriends()
        {
            if (!FB.IsInitialized)
            {
                InitFacebook();
                return;
            }

            if (!FB.IsLoggedIn)
            {
                FacebookLogin();
                return;
            }
            
            FB.Mobile.AppInvite(
                new Uri($"https://fb.me/{FB.AppId}"), null,
                inviteResult => { Debug.LogFormat("Invite result: {0}", inviteResult.RawResult); });
        }
        
        /// <summary>
        /// Also used for the friends leaderboard and the bot generator.
        /// </summary>
        private const string TopPrestigeLeaderboardId = "ec64e429-c6f1-4675-96b2-ca55857c2c95";
        /// <summary>
        /// Loads up to 200 entries. The last argument is true for the prestige and friends boards
        /// and false for the tower boards.
        /// </summary>
        public static IPromise<List<LeaderboardData>> LoadPrestigeLeaderboard()
        {
            return NakamaClient.LoadLeaderboard(TopPrestigeLeaderboardId, 200, null, true);
        }

        /// <summary>
        /// Loads only the current user's own entry on the prestige board.
        /// </summary>
        public static IPromise<LeaderboardData> LoadMeInPrestigeLeaderboard()
        {
            return NakamaClient.LoadMeInLeaderboard(TopPrestigeLeaderboardId, true);
        }
        
        /// <summary>
        /// Rejects with ArgumentException when the location has no tower board id.
        /// </summary>
        public static IPromise<List<LeaderboardData>> LoadTowerLeaderboard(string location)
        {
            if (!TowerLeaderboardsIds.ContainsKey(location))
            {
                return Promise<List<LeaderboardData>>.Rejected(new ArgumentException($"location `{location}` not have leaderboard"));
            }
            return NakamaClient.LoadLeaderboard(TowerLeaderboardsIds[location], 200, null, false);
        }

        public static IPromise<LeaderboardData> LoadMeInTowerLeaderboard(string location)
        {
            if (!TowerLeaderboardsIds.ContainsKey(location))
            {
                return Promise<LeaderboardData>.Rejected(new ArgumentException($"location `{location}` not have leaderboard"));
            }
            return NakamaClient.LoadMeInLeaderboard(TowerLeaderboardsIds[location], false);
        }

        /// <summary>
        /// Loads friends' prestige entries and orders them highest first, keeping the top 20. It
        /// then downloads each picture in parallel and drops friends with negative prestige or no
        /// picture. The list sits in a closure variable shared by the steps, because the first step
        /// returns nothing; an empty result leaves it empty, so no pictures are requested.
        /// </summary>
        public static IPromise<List<FbUser>> LoadFriendsLeaderboard()
        {
            var friends = new List<FbUser>();
            var result = NakamaClient.LoadFriendsLeaderboard(TopPrestigeLeaderboardId, true)
                .Then(friendsData =>
                {
                    if (friendsData.Count == 0)
                    {
                        return;
                    }

                    friends = friendsData;
                    // The comparator returns 1 when the second user's prestige is larger, giving
                    // descending order. For prestiges 3 and 7, delta is 4, so 7 sorts first.
                    friends.Sort((user1, user2) =>
                    {
                        var delta = user2.Prestige - user1.Prestige;
                        if (delta > 0f)
                        {
                            return 1;
                        }
                        if(delta < 0f)
                        {
                            return -1;
                        }
                        return 0;
                    });
                    // Only the 20 highest are kept before any picture is requested, which caps the
                    // Graph calls at 20.
                    if (friends.Count > 20)
                    {
                        friends = friends.GetRange(0, 20);
                    }
                })
                .ThenAll(friendsData =>
                {
                    var promises = new List<IPromise<KeyValuePair<string, Sprite>>>();
                    foreach (var friend in friends)
                    {
                        // LoadFbAvatar only resolves, with a null sprite on error or timeout, so
                        // one missing picture does not fail the whole ThenAll.
                        var loadAvatarPromise = LoadFbAvatar(friend.FacebookId);
                        promises.Add(loadAvatarPromise);
                    }

                    return promises;
                })
                .Then(pairs =>
                {
                    // adding avatars
                    foreach (var pair in pairs)
                    {
                        // Results come back as id pairs and are matched to users by Facebook id;
                        // with duplicate ids, Find picks the first.
                        var user = friends.Find(innerUser => string.Equals(pair.Key, innerUser.FacebookId));
                        if (user != null)
                        {
                            user.Avatar = pair.Value;
                        }
                    }
                    // removing users with bad prestige
                    var removeList = new List<FbUser>();
                    // Removals are collected first, because a List cannot be changed while foreach
                    // is enumerating it.
                    foreach (var friend in friends)
                    {
                        if (friend.Prestige < 0 || friend.Avatar == null)
                        {
                            removeList.Add(friend);
                        }
                    }
                    foreach (var user in removeList)
                    {
                        friends.Remove(user);
                    }
                    
                    return friends;
                });
            return result;
        }

        /// <summary>
        /// The pictures' timeouts, run by Update on the main thread.
        /// </summary>
        private static readonly List<Clock> AvatarTimers = new List<Clock>();

        /// <summary>
        /// Requests a 150x150 square picture for the id. It resolves with the id paired to a
        /// sprite, or to null on an error, a missing texture or a 5-second timeout. The id stays in
        /// the pair so callers can match results that finish in any order.
        /// </summary>
        private static IPromise<KeyValuePair<string, Sprite>> LoadFbAvatar(string fbId)
        {
            var promise = new Promise<KeyValuePair<string, Sprite>>();

            Debug.LogFormat("LoadFbAvatar start for: {0}", fbId);
            var avatarUrl = $"/{fbId}/picture?redirect=true&type=square&width=150&height=150";
            FB.API(avatarUrl, 
                HttpMethod.GET, 
                result =>
                {
                    // An answer after the timeout finds the promise already resolved.
                    if (promise.CurState != PromiseState.Pending)
                    {
                        return;
                    }
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        Debug.LogErrorFormat("LoadFbAvatar error: {0}", result.Error);
                        promise.Resolve(new KeyValuePair<string, Sprite>(fbId, null));
                    }
                    else if (result.Texture != null)
                    {
                        Debug.Log("LoadFbAvatar success");
                        // The sprite covers the whole texture, with its pivot at the bottom-left
                        // corner.
                        var avatarSprite = Sprite.Create(result.Texture, 
                            new Rect(0, 0, result.Texture.width, result.Texture.height),
                            Vector2.zero);
                        var pair = new KeyValuePair<string, Sprite>(fbId, avatarSprite);
                        promise.Resolve(pair);
                    }
                    else
                    {
                        Debug.LogError("LoadFbAvatar success, but not have texture");
                        promise.Resolve(new KeyValuePair<string, Sprite>(fbId, null));
                    }
                });
            // Resolves with a null sprite after 5 seconds if Facebook has not answered. The clock
            // fires once, on the main thread.
            var timer = new Clock();
            timer.Reset(5);
            timer.OnClockExpired += () =>
            {
                // Only a pending promise is resolved, so a late timer does not settle one that has
                // already resolved.
                if (promise.CurState == PromiseState.Pending)
                {
                    promise.Resolve(new KeyValuePair<string, Sprite>(fbId, null));
                }
            };
            timer.Unpause();
            // The timer runs only while Update ticks it from this list, and Update removes it once
            // it is done.
            AvatarTimers.Add(timer);
            return promise;
        }
        
        /// <summary>
        /// Stores prestige as a whole number of hundredths, floored: 12.345 becomes 1234. After the
        /// write succeeds, the unscaled value is saved as the last one sent, which
        /// CheckPrestigeSending compares against.
        /// </summary>
        public static IPromise SendTopPrestige(double prestige, string displayName, string avatar)
        {
            var result = (long)Math.Floor(prestige * 100d);
            
            return NakamaClient.SetLeaderboardValue(TopPrestigeLeaderboardId, result, displayName, avatar)
                .Then(() =>
                {
                    ObscuredPrefs.SetDouble(PrefNames.LastPrestigeSended, prestige);
                });
        }
        
        /// <summary>
        /// Sends the value unscaled to the location's tower board; unknown locations reject without
        /// a server call.
        /// </summary>
        public static IPromise SendTowerBestResult(long value, string location, string displayName, string avatar)
        {
            if (!TowerLeaderboardsIds.ContainsKey(location))
            {
                return Promise.Rejected(new ArgumentException($"location `{location}` not have leaderboard"));
            }
            return NakamaClient.SetLeaderboardValue(TowerLeaderboardsIds[location], value, displayName, avatar);
        }

        /// <summary>
        /// Period in seconds of the repeating prestige check.
        /// </summary>
        private const float PrestigeSendingSec = 60f;
        private Clock _prestigeSendingTimer;

        /// <summary>
        /// Sends prestige only when it moved more than 0.01 from the last value sent, so the clock
        /// and the pause and focus events do not resend an unchanged score. With 5.00 sent and
        /// 5.005 now, the delta is 0.005 and nothing is sent. A missing save also skips the send.
        /// </summary>
        private void CheckPrestigeSending()
        {
            var lastPrestige = ObscuredPrefs.GetDouble(PrefNames.LastPrestigeSended, 0);
            var currentPrestige = PersistentSingleton<ScoreSystem>.Instance.AllCrowns;
            var delta = Math.Abs(currentPrestige - lastPrestige);
            if (delta > 0.01)
            {
                var save = PersistentSingleton<SaveSystem>.Instance.GetLastSave();
                if (save != null)
                {
                    SendTopPrestige(currentPrestige, save.PlayerDisplayName, save.SelectedAvatar);
                }
            }
        }
        
        /// <summary>
        /// Bucket, collection and record key under which the cloud save is read and written.
        /// </summary>
        public const string NakamaSaveBucket = "stack_town";
        public const string NakamaSaveCollection = "saves";
        public const string NakamaSaveRecord = "user_save";

        /// <summary>
        /// Requires a Facebook login. It serializes the data through CloudSaveRecord and writes it
        /// to the fixed record.
        /// </summary>
        public static IPromise SendSaveToCloud(OnlineSaveData saveData)
        {
            if (!FB.IsLoggedIn)
            {
                return Promise.Rejected(new Exception("NeedFbLogin"));
            }

            var recordJson = new CloudSaveRecord(saveData).ToJson();
            return NakamaClient.WriteBucketValue(NakamaSaveBucket, NakamaSaveCollection, NakamaSaveRecord, recordJson);
        }
    
        /// <summary>
        /// Resolves with the stored save and whether it came from another device. That flag
        /// compares the save's DeviceId with the locally stored Nakama used id. An empty record
        /// gives a null save and false.
        /// </summary>
        public static IPromise<KeyValuePair<OnlineSaveData, bool>> LoadOnlineSave()
        {
            if (!FB.IsLoggedIn)
            {
                return Promise<KeyValuePair<OnlineSaveData, bool>>.Rejected(new Exception("NeedFbLogin"));
            }
            return NakamaClient.ReadBucketValue(NakamaSaveBucket, NakamaSaveCollection, NakamaSaveRecord)
                .Then(result =>
                {
                    OnlineSaveData save = null;
                    var fromAnother = false;
                    if (!string.IsNullOrEmpty(result))
                    {
                        save = CloudSaveRecord.FromJson(result);
                        fromAnother = !string.Equals(ObscuredPrefs.GetString(PrefNames.NakamaUsedId), save.DeviceId);
                    }
                    return new KeyValuePair<OnlineSaveData, bool>(save, fromAnother);
                });
        }

        /// <summary>
        /// Offers the cloud save only when both a local and an online save exist, the online one
        /// came from another device, and that same save has not been offered before.
        /// </summary>
        private static IPromise CheckOnlineSaves()
        {
            return LoadOnlineSave()
                .Then(result =>
                {
                    var onlineSave = result.Key;
                    var fromAnother = result.Value;
                    var localSave = PersistentSingleton<SaveSystem>.Instance.GetLastSave();
                    if (localSave == null || onlineSave == null)
                    {
                        return Promise.Resolved();
                    }
                    
                    var lastCloudSaveData = ObscuredPrefs.GetString(PrefNames.LastCloudSaveData, string.Empty);
                    // Fingerprint of the offered save: device id, gems with no decimals and
                    // prestige with two. Gems 1500 and prestige 3.14159 give "<device
                    // id>_1500_3.14". It is stored before the popup shows, so the same cloud save
                    // is offered only once.
                    var newCloudSaveData = $"{onlineSave.DeviceId}_{onlineSave.Gems:F0}_{onlineSave.Prestige:F2}";
                    var alreadyLoaded = string.Equals(lastCloudSaveData, newCloudSaveData);
                    if (!alreadyLoaded && fromAnother)
                    {
                        ObscuredPrefs.SetString(PrefNames.LastCloudSaveData, newCloudSaveData);
                        PersistentSingleton<MainUiSystem>.Instance.AddPopupAsLast(Popups.SaveSync);
                        Singleton<SaveSyncPopup>.Instance.SetOnlineSave(onlineSave);
                        Singleton<SaveSyncPopup>.Instance.SetTitle(fromAnother
                            ? SaveSyncPopup.TitleType.NewSave
                            : SaveSyncPopup.TitleType.SameSave);
                        // Accepting resets the game from the online save.
                        Singleton<SaveSyncPopup>.Instance.OnClickYes = () =>
                        {
                            PersistentSingleton<DataShareSystem>.Instance.ResetGameWithSave(onlineSave);
                        };
                    }
                    return Promise.Resolved();
                });
        }
        
        /// <summary>
        /// Runs the coroutine on this MonoBehaviour, so it stops if the object is destroyed or
        /// disabled.
        /// </summary>
        public void GenerateBots()
        {
            StartCoroutine(GenerateBotsCorotine());
        }

        /// <summary>
        /// For each fixed id, logs in with a custom id and writes a prestige-board entry with a
        /// numbered name, a random avatar, a random locList entry and a random score, then
        /// disconnects. It waits for each chain before starting the next. Afterwards it writes back
        /// the player's saved session and calls AutoLogin.
        /// </summary>
        public IEnumerator GenerateBotsCorotine()
        {
            var ids = new[]
            {
                "818b537f-b201-428f-ab80-daea0e7c796b",
                "f099d696-9d06-4a2d-aa8b-371a358da299",
                "cc254d96-aa2d-4e30-874b-8ab7879fa882",
                "5777cdc9-29bf-494b-8b4c-28a00e2d5e75",
                "3786e89c-2899-422d-bc9f-aae226b792bd",
                "7c20186d-5cb6-4ed7-9022-257e8b4bbb27",
                "87598da0-3fbc-449b-8e84-b7044b14ef8c",
                "f855d758-5038-4507-9fec-015250e9590d",
                "7212db3f-6b2b-434d-afb4-e1ac64792265",
                "ecf8a46a-caae-44c5-b2ec-6bfc34096f4c",
                "319a2c25-cc49-448c-b566-5d4248e2c4bc",
                "275c0a16-e05c-48a5-a636-fc6bf7855412",
                "29692bfa-d0be-406d-be7f-f3f9aab6f404",
                "9ce9ea9b-fbfc-4517-a267-0912abaf0c01",
                "dc0869bb-c9cf-4afa-bc32-eb3f1b175f58",
                "121cfb44-5e16-4c62-9910-9b75cea4e525",
                "8d8c6483-f272-4819-a58d-d43cc5cd4929",
                "f8e89ff0-14a7-4a3c-aea7-e94f86483685",
                "52e9cf53-b4b7-4e46-b739-624acd8222b2",
                "aebe01d5-0a44-48c7-91d5-899bde86df8e",
                "9b881626-915c-4344-bf37-d63672772389",
                "e991d30d-93c2-4cd8-ae9d-0de0383b8865",
                "8014ad86-f800-4538-b2a2-19f09626d6d6",
                "f1c5cf5c-58ad-4b69-9a62-3823dbde7e2e",
                "daf146b3-b983-4dae-baf6-c80052675f4d",
                "35d92951-5cb5-4b01-a769-526a74e088c9",
                "a79f3893-4da2-441f-9625-dcfeab2e6b7b",
                "9d4ed441-8fe4-41aa-84f9-85ae41add73e",
                "f575bb63-b5d4-46ce-9a65-2dadd44bf224",
                "d1380ae3-38dc-42c8-9950-67d8d2bcec56",
                "9214619f-a301-4b1b-bbc0-c5252449ee09",
                "04e5d339-eabb-41a6-8e2a-8fb31eea54d2",
                "f46bd8d6-fa11-47d5-bce1-a0ce7adcfdac",
                "f67b5917-c5d8-4375-b5d3-eb210a00b2c8",
                "9fc843e5-f60e-4321-81f7-7f8a588e2a8b",
                "47fc08ce-baa2-4db4-a09b-b69f571a5a6e",
                "324edd84-1c3d-446f-b1b2-fdb4c30d29cc",
                "0d4203ad-97e0-42fe-b992-e3d981590c70",
                "6d15d327-7013-44ea-9b10-ae8ebf445c35",
                "ad344dfb-abb9-482f-b827-d2739117dbbb",
                "4b096357-d93c-4da3-b25e-83d0439ef916",
                "280c09d3-2687-4535-9f10-3d09386bc73c",
                "17c630f1-fdbd-4d09-bff2-e05b26bc4316",
                "bc29cb97-0d70-4bda-ad06-b9c2af4daa9d",
                "907c15c6-6210-4e7e-9066-c2b79f113968",
                "e6314337-8549-4f39-8073-1a36b3f488fb",
                "4925867d-b91e-4bd7-bf4d-3c68c6f6f4ab",
                "f712d58b-60cb-4e7b-91ca-abf3be5cc345",
                "6102825f-c606-40f6-bd90-195c79267422",
                "bee7884e-01de-4dc6-9825-7e99cae73758",
                "f538986d-d50b-4082-b813-4e645fec0269",
                "6b16c1b4-0d42-4628-8cf7-b9471176e6c8",
                "a5286d02-b096-423a-ab6a-fc663aa22e13",
                "493e68a5-0e34-4f36-a1df-10a274f370cd",
                "fd39855c-4559-44dd-bac3-d36e0386d5b8",
                "f5a8bf4d-682a-45ce-a5c6-0f950242d0f5",
                "295780b8-a919-446d-a668-97743e9befc0",
                "54a11ab4-3cb6-483c-8de0-8c34f89d2c76",
                "284337b5-0d3b-4bcd-ba55-837a12926bc7",
                "4b704a3b-da5e-48cc-905a-e81ee436d2c7",
                "d662819a-3f96-4cce-9cb2-d6f3c24f9c9a",
                "048c61a4-770d-4195-a885-59191bd614fb",
                "01a9dd4d-8d70-4f8f-863d-d5a356a80f5b",
                "609b4d8a-6c94-402e-a0cd-b64f611709af",
                "ea0846da-8aa2-434e-8892-dd24420fcba8",
                "c5f468cf-7ee7-4e79-8a60-fe17a6b5f107",
                "46f99ecd-3a14-4820-a2e7-eda6d12fec27",
                "9e673f8c-6eac-4f5d-8fb5-ed4e226e43ea",
                "70a2f24c-8412-4001-9ba8-d4c87569819e",
                "e1bea8d7-5e59-4d5c-b87d-6764e615d633",
                "5efb3868-900f-4ab4-af53-6c7b09544abf",
                "e3bc10aa-b48c-4994-ac53-db3a5d2e0f00",
                "47ba6a04-e949-451c-9ddb-e7045e2edc50",
                "7b189996-eb3c-4a8e-94af-b4a41693dbe0",
                "2d3196e5-f277-4b74-9169-9cec843d5753",
                "f18e999f-6f6d-40df-b754-d64d8b28db3a",
                "504e8e65-fe31-4ea0-abdc-f1677e613694",
                "64d18599-7319-43af-a9aa-ea4ad2133254",
                "47446ce4-0422-45f3-bd75-f142b0b753cf",
                "ccbeac41-4814-48b8-8b6d-34d235a01479",
                "5cf7cb77-0d97-4bbc-a58d-e33df51d9d46",
                "396c1546-ff3b-4198-b9ca-8df91c68ce3a",
                "146026b3-76b1-435f-be65-02a1e3bcc6cf",
                "a84a4927-6e8a-431b-b6c2-8ac2e7218f19",
                "0c0426f5-e00a-44bb-bcd2-f99344aceb1d",
                "b2908147-d8d4-4f81-9c37-854def4bb088",
                "5996702b-0caf-46cc-8b8d-67f06e5b56f6",
                "f0f2fc84-4c6e-4b2e-840f-19943f058f67",
                "af1a8e29-ec76-4fb8-8dc7-29f3adf9b283",
                "89c3c96a-2719-440e-80ff-4b0e047bf474",
                "74e5fa9e-fa92-4e0d-8b46-9bebdf6b1a39",
                "aa68ca3a-045e-4a18-b67e-48b7ff113e75",
                "aa6a28ec-720e-4d7b-adf4-26660bb086a0",
                "407ea815-1122-4701-8807-9f1f659b4852",
                "08c1845f-d1c6-4ced-8a62-8ab8163a6666",
                "9ac6ba6d-7607-4046-97b2-42443bebe24a",
                "9a6e7f9d-0dfa-4227-bf67-5030561adece",
                "b8e27658-f66d-46cb-9549-8be1db12895b",
                "d5e68c93-04cc-4e38-a20c-777b81ad194c",
                "d3e053ee-7ca1-4309-b99b-a9b3ced8baaa",
                "96a233d3-77a7-40ec-98de-e02c8b95d1b2",
                "103769e3-a959-4ebf-a827-5a23a4e17a49",
                "bb4ddb25-6d75-413a-9601-5cb55f9219ac",
                "ff5d272c-5cff-4df5-8f74-e81b7cd812ae",
                "2ba4a6b7-13ba-4358-8657-974bebd5ff57",
                "9830877e-96fd-4ecc-bba6-f0b3a2b5e6a9",
                "2094cee9-2bfa-4270-bf8e-05293b780de0",
                "affc36ef-1c25-4963-b4d6-24aa80aa990f",
                "5a896b05-f0b2-40b7-b0f4-ab63d440575c",
                "d94ff3e0-89fc-4bd7-964f-8041af127d64",
                "d51e8d44-41ed-49e5-a50e-d0c638851071",
                "a2db3b1b-bcc4-46aa-ae0f-d7b4d0bfb268",
                "6104044a-e99c-4724-9fee-8ed9f02f7339",
                "1f4b8cd5-530a-463f-8d68-c24501fc218f",
                "b80e0172-b05d-4207-9561-16b845907da0",
                "4d157cbf-4814-4e7b-85f3-229957eb739f",
                "0208c684-26b9-45cd-a395-892560c2d5a2",
                "4aeff32e-0292-4f5b-b3a5-806166884964",
                "e3f1d796-d0fc-4dec-b8fb-d982fd96bdde",
                "1498491d-9ac7-4275-b4f3-5aa2d29f2723",
                "5daf623f-c56e-4791-9019-9ae30fe7c913",
                "446e7553-3318-4e49-9d0f-43c77acaa9c6",
                "9fa44b15-e960-432e-ae12-0c1c44bcda1f",
                "9c4dff71-95fd-4c8d-9e71-7906388958db",
                "88f8e729-a8b2-4722-909a-09d8451ca11b",
                "4a494bc6-689c-4a06-b098-510bf32d89bf",
                "21970ae1-b433-404f-ac6f-dbacb6d8905f",
                "73478d4d-d26a-401c-9f2c-9562a054c37b",
                "263da0e1-96ab-4146-9e14-80eb300cbe99",
                "7b694a47-9ed1-498b-b0e7-7580f025ab46",
                "d63188f5-c14e-428e-bed3-432a85cba486",
                "295ed0e5-4b75-4a3b-824a-57b5d7446a36",
                "3efe7b27-939d-47a0-9045-0ce7746fafda",
                "250a38ec-236b-4f72-bebc-89620a426ba1",
                "0f4568e5-5923-4277-b7c2-51d39119a3e3",
                "be86bbdf-bb31-41ff-919f-128267b4fe7f",
                "f37da28a-a1e7-4027-80ba-c4019e2c5136",
                "0b29174a-c0d1-44e7-ac02-371b28d53f77",
                "5cea8723-5b7f-4071-85da-151fee6e1fd0",
                "35f527f3-b4e3-4caf-af5f-305be9f3d953",
                "fd733940-1a92-4409-b2a8-8740af036203",
                "76708927-bed3-45f8-9280-ea7f9f97dcc1",
                "8f68c8d7-1c04-4976-ada2-0456a5eaa5d5",
                "50df3f27-9a97-45d6-9058-6b9d7ba1c8e0",
                "ee0cc327-6692-4668-9f78-a0fe5e65fd01",
                "3cd70bc4-473d-42b7-93d5-617badbdb056",
                "8e046422-89f4-4dfc-967f-a91d44142e4a",
                "2dc29845-6b74-45b6-bc5b-cef243ef28e0",
                "033cb721-7cf7-401e-9f98-387b57de5128",
                "bb3b02ac-62db-42a2-a0b0-f0569d58ba95",
                "67fc3927-e845-4f47-bc8f-a8e94deb5cff",
                "0191cfcf-b63b-4697-ba04-7a8c7781408b",
                "536c318a-4f32-4a27-aa73-5adb8f55e172",
                "32b28a41-8ef2-4cbb-8221-b8255d447812",
                "6224648f-45f0-453c-9930-fcc94e36434d",
                "2ec8b3d5-a279-47d5-8835-86967c2ee1c0",
                "8b1c5b2e-adc2-47c1-bdc3-f150ea211ecc",
                "3c2d57e1-f5f4-4a45-9399-b632fb62a884",
                "54e97e8b-6f74-4da8-8ee6-f03f2d5047f5",
                "5da91648-71e8-4c42-877a-10dbd3c7ca67",
                "dfdff96e-fff7-478e-9214-fded8913b29b",
                "9d3958db-44c2-47ca-9e10-0d8a867b681d",
                "abd36461-c85b-4d95-a4c3-fb848aa94336",
                "11d5712d-74bb-4254-a82d-fca459bce7d8",
                "bd6cd957-25df-45d2-a762-de9f6a7ec328",
                "63f92ff4-bf20-42ad-9358-6082d1ddd205",
                "a9ab3ed7-adbb-42ae-be52-2270a0741d0b",
                "ef81baa8-5029-4dbb-ad8b-fbb3f5df8299",
                "4c4d23d6-f331-41bb-88c9-5e451b1817c2",
                "b4c77451-b3ec-4592-8e9c-50261f83f09e",
                "01b796c1-2285-4031-8820-08066c1ae037",
                "f58aa998-3abf-46d8-ac59-af35ebfdbebd",
                "343e5b4a-34b3-47e7-bc72-278ecc831ada",
                "6d9dafae-af43-4cc2-948b-fa4b3f3501dc",
                "b6301c98-8e59-42d4-ba21-804f6bf68b5a",
                "f2be540c-41b9-45d2-b8dd-1e4da7f3a2c3",
                "734c03ba-a3e7-4a7e-80ab-9e0d96217b48",
                "4feaa82b-545e-440a-bcaf-d7cf52726487",
                "017834fa-3694-481a-b1eb-56405a9eb760",
                "688650c3-0452-464c-a8e1-5a9149ee2be7",
                "db132170-aaee-4a73-901d-4e417bb0109c",
                "212da172-4dd7-46dc-9ce6-8525c0cb370c",
                "9c8f6309-9d5c-40df-95ef-3743ac0e8694",
                "15abb21b-5db1-4365-acfa-8c94a997dad6",
                "54071dcb-9afa-45b5-b3ed-0b2dac8757c5",
                "ab9227b8-5f25-4516-8474-9bb632b4a6fd",
                "d40a8e35-7211-497d-9e76-3e9c51b57972",
                "b826d893-7379-4eae-933c-3459227148ef",
                "f67f96ce-7b1f-4e88-91c4-e0d2b65cc300",
                "8412f894-6dae-419a-af85-09aeef298e03",
                "a91e457d-9d7b-4d54-9f03-41111826c97e",
                "5cd44ad1-4f22-43f9-b782-7f066c6737d8",
                "dfee223d-08ab-43b5-862a-fb037fb43516",
                "48e7589c-b378-4619-b334-35c0c621fdf9",
                "2ba30583-8fcf-4642-981f-d550b3ee4a31",
                "c7b22c2e-81ac-4815-af62-089e8faa5d9f",
                "ca138f9f-54ab-4e12-a07e-b7928e5c0e2b",
                "edd48d3a-9b96-45da-9c79-230632c3596f",
                "f1545a28-0e63-4fb9-826e-e0dbaa6bddb7",
                "a2ce9a52-e5ae-40dd-aecd-96e81f612be2",
                "71e075b3-721e-47a6-8e69-3240bec924cd",
                "ae78413c-20b8-439a-b123-bd4b004c2d12",
                "7c06be32-64ac-4054-9648-190778fa7ea9",
                "87d3ed71-99ef-423b-a317-0c29d22823fb",
                "9ccfb9d2-f3a6-4bed-96aa-7339dc00d96a",
                "595d815e-db18-4f65-bcaf-7fbed2f5531e",
                "de277c06-0a08-4c9d-87a3-928450aa049e",
                "d191d187-d9c5-4f51-9c5b-ddca158953d5",
                "c7d2cfcc-06b8-4224-a553-11cb35d69ba4",
                "af83ca11-b003-418b-b826-ebd796aaa87d",
            };
            // Avatar names, one picked at random for each entry.
            var avatarsList = new[]
            {
                "FireMan",
                "Dracula",
                "ElfWoman",
                "ElfMan",
                "MexicanGuy",
                "GermanGirl",
                "Teenager",
                "Basketball",
                "Punk"
            };
            var locList = new[]
            {
                "INT",
                "RU",
                "US",
                "GB",
            };
            // Drops the player's own session so each test id below can log in separately; it is
            // put back after the last one.
            var playerSession = ObscuredPrefs.GetString(PrefNames.NakamaSessionKey);
            NakamaClient.Disconnect();

            yield return null;

            for (var i = 0; i < ids.Length; i++)
            {
                var id = ids[i];
                var username = $"Test User {i}";
                // Integer Random.Range excludes its upper bound, so every index is valid and
                // scores fall between 1000 and 9999.
                var avatar = avatarsList[UnityEngine.Random.Range(0, avatarsList.Length)];
                var location = locList[UnityEngine.Random.Range(0, locList.Length)];
                var score = UnityEngine.Random.Range(1000, 10000);
                // Cleared on success and on failure, so one failing id does not stall the loop.
                var wait = true;
                NakamaClient.CustomLogin(id)
                    .Then(() => NakamaClient.SetLeaderboardValue(TopPrestigeLeaderboardId, score, username, avatar, location))
                    .Then(() => NakamaClient.Disconnect())
                    .Then(() => wait = false)
                    .Catch(e => wait = false);
                yield return new WaitUntil(() => !wait);
            }

            NakamaClient.Disconnect();
            ObscuredPrefs.SetString(PrefNames.NakamaSessionKey, playerSession);
            NakamaClient.AutoLogin();
            yield return null;
            Debug.Log("Complete");
        }
    }
}
