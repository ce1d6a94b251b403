/*
 * Reads text commands and drives the engine's frames between them. Execute splits a line into
 * words, echoes it, and hands it to Run, which picks the action by the first word. Any exception
 * from a command is printed as a failure and does not propagate. Tick advances one frame: a fixed
 * step in test mode, or, in real time, a measured step after sleeping out the rest of the frame.
 * Wait calls Tick repeatedly. The click and event commands build calls and events from words, and
 * Click uses Parse to turn each word into a typed argument. Promise results print through
 * PrintWhenDone and Describe once they settle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Avatars;
using ClickBonuses;
using Enums;
using Events;
using Locations;
using RSG;
using UnityEngine;
using Utils;

namespace Host
{
    /// <summary>
    /// The player's input, one command a line, and the frames in between: in real time for the
    /// program, as fast as they run for the tests.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// One sixtieth of a second, about 0.0167 s: the whole step in test mode, and the shortest
        /// frame in real time.
        /// </summary>
        private const float FrameTime = 1f / 60;
        private readonly bool _realTime;
        /// <summary>
        /// Restarted at the end of every real-time Tick, so Elapsed is the time since the previous
        /// frame ended, or since construction before the first one.
        /// </summary>
        private readonly Stopwatch _clock = Stopwatch.StartNew();

        public Commands(bool realTime)
        {
            _realTime = realTime;
        }

        /// <summary>
        /// One frame; in real time it waits for the frame's time and passes the time taken. Returns
        /// the time the frame passed.
        /// </summary>
        public float Tick()
        {
            // Test mode never sleeps or reads the clock, so every frame is exactly FrameTime and
            // runs repeat the same way.
            if (!_realTime)
            {
                Engine.Frame(FrameTime);
                return FrameTime;
            }
            // What is left of the frame budget: if 0.005 s have passed, the sleep is about 0.0117
            // s. When the frame already took longer the value is negative and there is no sleep.
            var sleep = FrameTime - (float) _clock.Elapsed.TotalSeconds;
            if (sleep > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(sleep));
            }
            // Measured after the sleep and capped at 0.1 s, so a long stall such as a slow command
            // counts as one 0.1 s step: 0.5 s elapsed still passes only 0.1.
            var deltaTime = Math.Min((float) _clock.Elapsed.TotalSeconds, 0.1f);
            // Restarting right after measuring makes the next frame's budget start here.
            _clock.Restart();
            Engine.Frame(deltaTime);
            return deltaTime;
        }

        /// <summary>
        /// Frames until their times add up to the seconds asked for.
        /// </summary>
        public void Wait(float seconds)
        {
            // The loop stops at the first total at or above the target, so it can overshoot by up
            // to one frame. A zero or negative wait runs no frame, and a quit request ends it
            // early.
            double passed = 0;
            while (passed < seconds && !Engine.QuitRequested)
            {
                passed += Tick();
            }
        }

        public void Execute(string line)
        {
            // Empty entries are dropped, so repeated spaces make no empty words. A blank or
            // all-space line is ignored without an echo.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            // The echo puts each command in the output ahead of whatever it causes.
            Console.WriteLine("> " + line);
            try
            {
                Run(words, line);
            }
            catch (Exception e)
            {
                // Invoke through reflection wraps a thrown exception, so the inner one's message
                // is shown when there is one. Missing words and unparsable numbers also end up
                // here as failures.
                Console.WriteLine("Command failed: " + (e.InnerException ?? e).Message);
            }
        }

        private void Run(string[] words, string line)
        {
            // Command names are case-sensitive. A command given too few words throws, and Execute
            // reports it.
            switch (words[0])
            {
                case "wait":
                    // The invariant culture reads "0.5" with a dot whatever the machine's locale.
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    // Taps one bonus object found in the scene; this code does not choose among
                    // several.
                    var bonus = UnityEngine.Object.FindObjectOfType<ClickBonusObject>();
                    if (bonus == null)
                    {
                        Console.WriteLine("No click bonus on screen");
                        return;
                    }
                    bonus.SetUsed();
                    break;
                case "type":
                    // The text is the raw line after "type " with its inner spaces kept: "type
                    // hello  world" submits "hello  world". A bare "type" has length 4 while the
                    // index plus 5 is 5, so Min gives 4 and an empty string is submitted.
                    Keyboard().Submit(line.Substring(Math.Min(line.Length, line.IndexOf("type", StringComparison.Ordinal) + 5)));
                    break;
                case "cancel":
                    Keyboard().Cancel();
                    break;
                case "click":
                    // Needs a component name and a method name. Each further word is one argument,
                    // so an argument cannot contain a space.
                    Click(words[1], words[2], words.Skip(3).ToArray());
                    break;
                case "focus":
                    // Any word other than "on" counts as off; the same goes for pause.
                    Engine.Focus(words[1] == "on");
                    break;
                case "pause":
                    Engine.Pause(words[1] == "on");
                    break;
                case "event":
                    // The built event goes through the same EventManager instance the game's
                    // listeners use.
                    PersistentSingleton<EventManager>.Instance.TriggerEvent(GameEvent(words));
                    break;
                case "avatars":
                    // As the avatars screen shows them; showing an unlocked one marks it seen.
                    foreach (var avatar in Avatars())
                    {
                        Console.WriteLine($"{avatar.SystemName}: {(avatar.Unlocked ? "unlocked" : "locked")}{(avatar.NewToUser ? ", new" : "")}, " +
                                          $"price {avatar.PriceToUnlock}, sprite {avatar.Sprite.name}");
                        if (avatar.Unlocked)
                        {
                            avatar.SetAsSeen();
                        }
                    }
                    break;
                case "quit":
                    Engine.Quit();
                    break;
                default:
                    // Any unknown word, including a request for help, prints this list.
                    Console.WriteLine("Commands: wait <seconds>, tap, type <text>, cancel, click <Component> <Method> [args], " +
                                      "focus on|off, pause on|off, event <Name> [args], avatars, quit");
                    break;
            }
        }

        private static TouchScreenKeyboard Keyboard()
        {
            // When no keyboard is open this throws, and Execute prints the message.
            return TouchScreenKeyboard.Current ?? throw new InvalidOperationException("the keyboard is not open");
        }

        /// <summary>
        /// The events the rest of the game (the tower game, the store, the ads, the avatars screen)
        /// raises.
        /// </summary>
        private static GameEvent GameEvent(string[] words)
        {
            // The second word is the case-sensitive event name, and the words after it are that
            // event's own arguments.
            switch (words[1])
            {
                case "GameStart":
                    return new GameStartEvent();
                case "GameOver":
                    // The tower's blocks themselves belong to the tower game, which is not here.
                    var tower = new List<GameObject>(new GameObject[int.Parse(words[2])]);
                    // The continue flag is set only when a fourth word is exactly "continue".
                    return new GameOverEvent(tower, words.Length > 3 && words[3] == "continue");
                case "BlockHit":
                    // The hit type is read by name, for example "Perfect"; Enum.Parse also accepts
                    // a numeric string.
                    return new BlockHitEvent((HitTypes) Enum.Parse(typeof(HitTypes), words[2]));
                case "BuildingUpgradeComplete":
                    // Only the current location's buildings are searched, by exact name. The next
                    // two words are the old and new levels, taken as given.
                    var buildings = PersistentSingleton<BuildingsPool>.Instance.GetUserBuildingsByLocation(
                        PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name);
                    var building = buildings.Find(b => b.Name == words[2]) ?? throw new ArgumentException($"no building {words[2]} here");
                    return new BuildingUpgradeCompleteEvent(building, int.Parse(words[3]), int.Parse(words[4]));
                case "PurchaseSuccess":
                    return new PurchaseSuccessEvent();
                case "VideoAdReward":
                    return new VideoAdRewardEvent();
                case "WonderWorkersUsed":
                    return new WonderWorkersUsedEvent(int.Parse(words[2]));
                case "AvatarSelect":
                    var avatar = Avatar(words[2]);
                    // Only unlocked avatars can be selected; a locked one throws, and Execute
                    // reports it.
                    return avatar.Unlocked ? new AvatarSelectEvent(avatar) : throw new ArgumentException($"avatar {avatar.SystemName} is locked");
                case "AvatarPurchase":
                    var paid = Avatar(words[2]);
                    // Only avatars marked NeedToBuy can be bought through this command.
                    return paid.NeedToBuy ? new AvatarPurchaseEvent(paid) : throw new ArgumentException($"avatar {paid.SystemName} is not for sale");
                default:
                    throw new ArgumentException($"unknown event {words[1]}");
            }
        }

        /// <summary>
        /// The avatars screen's avatars: the regular ones, then the secret ones.
        /// </summary>
        private static IEnumerable<AvatarData> Avatars()
        {
            // Both assets are loaded on every call. Regular avatars come first, so a name in both
            // lists resolves to the regular one.
            return ResourceLoader.GetData<AvatarList>("Avatars/RegularAvatars").Avatars.Array
                .Concat(ResourceLoader.GetData<AvatarList>("Avatars/SecretAvatars").Avatars.Array);
        }

        private static AvatarData Avatar(string name)
        {
            // The first avatar whose SystemName matches exactly.
            return Avatars().FirstOrDefault(a => a.SystemName == name) ?? throw new ArgumentException($"no avatar {name}");
        }

        /// <summary>
        /// An argument as a value of the type asked for: an enum by name, the rest as Convert reads
        /// them.
        /// </summary>
        public static object Parse(string text, Type type)
        {
            // "3" becomes 3 for an int, "1.5" becomes 1.5 for a float under the invariant culture,
            // and "Perfect" becomes a HitTypes value. A type Convert cannot produce throws.
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A button wired to a public method of a component in the scene (or a static one); what a
        /// promise brings back is printed when it settles.
        /// </summary>
        private static void Click(string componentName, string methodName, string[] args)
        {
            // The type is looked up by simple name in the assembly that holds ScoreSystem. When no
            // type matches, First throws.
            var type = typeof(ScoreSystem).Assembly.GetTypes().First(t => t.Name == componentName);
            // The overload is chosen by name and argument count only. If two overloads take the
            // same count, the first one found is used.
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            object target = null;
            if (!method.IsStatic)
            {
                // The type is known only at run time, so the generic FindObjectOfType is closed
                // over it by reflection.
                var find = typeof(UnityEngine.Object).GetMethod(nameof(UnityEngine.Object.FindObjectOfType)).MakeGenericMethod(type);
                // Instance methods run on a component found in the scene, while static methods get
                // a null target.
                target = find.Invoke(null, null) ?? throw new InvalidOperationException($"no {componentName} in the scene");
            }
            var parameters = method.GetParameters();
            // Each word is parsed to the type of the parameter in the same position.
            var values = args.Select((a, i) => Parse(a, parameters[i].ParameterType)).ToArray();
            var result = method.Invoke(target, values);
            // Finds the IPromise<T> the result implements, to learn the type of its value; a null
            // result has none.
            var promiseType = result?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPromise<>));
            if (promiseType != null)
            {
                // PrintWhenDone is generic, so it is closed over that T to receive the promise as
                // IPromise<T>.
                typeof(Commands).GetMethod(nameof(PrintWhenDone), BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(promiseType.GetGenericArguments()[0])
                    .Invoke(null, new[] {result, methodName});
            }
            else if (result is IPromise promise)
            {
                // A plain promise has no value, so only completion or failure is printed. A result
                // that implements both kinds was already handled above as generic.
                promise.Then(() => Console.WriteLine($"{methodName}: done")).Catch(e => Console.WriteLine($"{methodName} failed: {e.Message}"));
            }
        }

        private static void PrintWhenDone<T>(IPromise<T> promise, string methodName)
        {
            // On success the value prints through Describe; on rejection the error message prints.
            promise.Then(value => Console.WriteLine($"{methodName}: {Describe(value)}"))
                .Catch(e => Console.WriteLine($"{methodName} failed: {e.Message}"));
        }

        private static string Describe(object value)
        {
            // Null, strings and primitives print as they are, with null shown as "none".
            if (value == null || value is string || value.GetType().IsPrimitive)
            {
                return value?.ToString() ?? "none";
            }
            // Other sequences print a count and then one indented line per item, each described in
            // turn: a list of 1 and 2 gives "2 rows", "  1", "  2". Strings were handled above, so
            // they are never split into characters.
            if (value is IEnumerable items)
            {
                var rows = items.Cast<object>().Select(Describe).ToList();
                return $"{rows.Count} rows" + string.Concat(rows.Select(r => "\n  " + r));
            }
            // Only public instance fields are listed, not properties. An object with none
            // describes as an empty string.
            var fields = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            // A dictionary's items are KeyValuePair values, which keep Key and Value in properties
            // rather than fields, so their own "[key, value]" text is used instead.
            if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                return value.ToString();
            }
            // Field values print through their own ToString and are not described further.
            return string.Join(", ", fields.Select(f => $"{f.Name}={f.GetValue(value) ?? "none"}"));
        }
    }
}
