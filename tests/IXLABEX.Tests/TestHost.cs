/*
 * Static helpers that put each test into a known game and let it act as players would. The static
 * constructor runs once: it deletes the record file, reloads the list and registers the client
 * commands. Reset clears event subscribers, the round coroutine, players and the round, then
 * publishes a new Plugins. Join, Run and Hurt drive players, commands and damage, and WaitFor
 * polls for results from coroutines and threads. The assembly attribute turns off parallel tests
 * because all of this is shared static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CommandSystem;
using Exiled.API.Enums;
using Exiled.API.Features;
using Exiled.Events.EventArgs;
using IXLABEX;
using RemoteAdmin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXLABEX.Tests
{
    /// <summary>The host's part for the tests: a fresh game, players, typed commands.</summary>
    public static class TestHost
    {
        /// <summary>
        /// Incremented atomically, so the first joined player is named "p1", the next "p2", and
        /// names never repeat within a run.
        /// </summary>
        private static int count;

        static TestHost()
        {
            // The file is deleted before Load, so records from earlier runs are never read back.
            File.Delete(UserRecord.FileName);
            UserRecord.UserRecordList = UserRecord.Load();
            // Registers the commands once into ClientCommandHandler.Singleton, where Run looks
            // them up; Reset does not register them again.
            new Plugins().OnRegisteringCommands();
        }

        // A fresh game behind the licence check: no subscribers, no round thread, no players, no round; the plug-in as UserRecord knows it.
        public static Plugins Reset(Action<ELVALIN_Config> configure = null)
        {
            // Stops a round coroutine started by an earlier test so it cannot keep changing the
            // players of the next one.
            if (UserRecord.ELVALINPlugin?.doThreadRun != null) MEC.Timing.KillCoroutines(UserRecord.ELVALINPlugin.doThreadRun.Value);
            // Nulls every static non-public field of these handler classes; for field-like events
            // these fields hold the subscribers, so earlier handlers stop firing.
            foreach (Type type in new[] { typeof(Exiled.Events.Handlers.Player), typeof(Exiled.Events.Handlers.Server), typeof(Exiled.Events.Handlers.Warhead) })
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                    field.SetValue(null, null);
            foreach (Player player in Player.List) player.Leave();
            if (Round.IsStarted) Round.EndRound();
            var plugin = new Plugins();
            // The configuration is changed before the plug-in is published, so handlers subscribed
            // afterwards see the new values.
            configure?.Invoke(plugin.Config);
            UserRecord.ELVALINPlugin = plugin;
            return plugin;
        }

        public static Player Join(RoleType role = RoleType.ClassD)
        {
            Player player = Player.Join("p" + Interlocked.Increment(ref count));
            player.SetRole(role);
            return player;
        }

        public static Player[] Join(int n, RoleType role = RoleType.ClassD) => Enumerable.Range(0, n).Select(_ => Join(role)).ToArray();

        // The player types .words[0] words[1..] in the client console.
        public static bool Run(Player player, out string response, params string[] words)
        {
            // An unknown command fails the test, and the message is the word that was typed.
            Assert.True(ClientCommandHandler.Singleton.TryGetCommand(words[0], out ICommand command), words[0]);
            // The words after the first become the arguments, and the sender is built from the
            // player's UserId.
            return command.Execute(new ArraySegment<string>(words, 1, words.Length - 1), new PlayerCommandSender(player.UserId), out response);
        }

        public static string Run(Player player, params string[] words)
        {
            Run(player, out string response, words);
            return response;
        }

        // The attacker hits the target; what the handlers leave of the damage.
        public static float Hurt(Player attacker, Player target, float amount, DamageType type = DamageType.Firearm)
        {
            var ev = new HurtingEventArgs(attacker, target, amount, type);
            Exiled.Events.Handlers.Player.OnHurting(ev);
            return ev.Amount;
        }

        public static bool WaitFor(Func<bool> condition, double seconds = 10)
        {
            // Polls every 50 ms; the final check after the deadline still counts a condition that
            // became true at the last moment.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end) Thread.Sleep(50);
            return condition();
        }

        /// <summary>
        /// Reads the list under a lock on the list itself; returns null when nothing was shown.
        /// </summary>
        public static string LastHint(this Player player) { lock (player.Hints) return player.Hints.LastOrDefault(); }
        public static string LastBroadcast(this Player player) { lock (player.Broadcasts) return player.Broadcasts.LastOrDefault(); }
    }
}
