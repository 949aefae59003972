/*
 * Tests drive the plug-in's user records through Exiled events and typed commands. Each starts
 * with TestHost.Reset, then subscribes a fresh EventHandlers. Tests needing the 等级 or 积分 modules
 * register them and unregister them at the end. Results are read back from
 * UserRecord.UserRecordList, the record file, PostList and the player's rank, colour, nickname,
 * hints and broadcasts.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Exiled.API.Features;
using Exiled.Events.EventArgs;
using MEC;
using Xunit;
using PlayerEvents = Exiled.Events.Handlers.Player;
using ServerEvents = Exiled.Events.Handlers.Server;

namespace IXLABEX.Tests
{
    public class UserRecordTests
    {
        /// <summary>
        /// Returns null when the player has no record, which the whitelist test relies on.
        /// </summary>
        private static UserRecord Record(Player player) => UserRecord.UserRecordList.Find(r => r.UserID == player.UserId);

        /// <summary>
        /// Subscribes only verify, join, escape, destroy and round end; kills and levels need the
        /// 等级 or 积分 modules as well.
        /// </summary>
        private static void Handlers(Plugins plugin)
        {
            var handlers = new EventHandlers(plugin);
            PlayerEvents.Verified += handlers.PlayerVerified;
            PlayerEvents.Joined += handlers.Joined;
            PlayerEvents.Escaping += handlers.PlayerEscaping;
            PlayerEvents.Destroying += handlers.PlayerDestroying;
            ServerEvents.RoundEnded += handlers.OnRoundEnd;
        }

        [Fact]
        public void VerifiedPlayerGetsRecordAndSavedRankAndTheCommandsShowIt()
        {
            Handlers(TestHost.Reset(c => c.积分 = true));
            // The record is created and given a rank and colour before the join, so Verified can
            // apply them to the joining player.
            UserRecord.GetUser("saved@steam", "127.0.0.9", "saved", null);
            UserRecord.SetRank("saved@steam", "老兵");
            UserRecord.SetColor("saved@steam", "red");
            Player player = Player.Join("saved", "saved@steam");
            Assert.Equal("老兵", player.RankName);
            Assert.Equal("red", player.RankColor);
            Assert.Equal(player.IPAddress, Record(player).IP);

            Assert.True(TestHost.Run(player, out string response, "积分"));
            Assert.Contains("称号: <老兵>", response);
            Assert.True(TestHost.Run(player, out response, "cz"));
            Assert.Contains("称号为:老兵", response);
            Assert.True(TestHost.Run(player, out response, "shop"));
            Assert.Contains("称号 老兵", response);

            // The second Reset drops the handlers, so the stranger joins without a record; the 积分
            // reply then ends with the user id and both commands fail.
            TestHost.Reset(c => c.积分 = true);
            Player stranger = TestHost.Join();
            Assert.False(TestHost.Run(stranger, out response, "积分"));
            Assert.EndsWith(stranger.UserId, response);
            Assert.False(TestHost.Run(stranger, out response, "cz"));

            // A line holding only the user id, after reloading, yields a record with the defaults
            // asserted next: level 1, 0 and 0.
            File.AppendAllText(UserRecord.FileName, stranger.UserId + "\n");
            UserRecord.UserRecordList = UserRecord.Load();
            Assert.True(TestHost.Run(stranger, out response, "积分"));
            Assert.Contains("等级: <1> 积分: <0> 经验: <0>", response);
        }

        [Fact]
        public void AdminChangesAnotherPlayersRecordAndItStaysInTheFile()
        {
            Handlers(TestHost.Reset());
            Player admin = TestHost.Join(), other = TestHost.Join();
            // The admin commands name the target by its numeric player Id as text.
            string id = other.Id.ToString();
            Assert.True(TestHost.Run(admin, out _, "称号", id, "将军"));
            Assert.True(TestHost.Run(admin, out _, "等级", id, "7"));
            // Typed as "RED", it is read back as "red" from the player and from the file.
            Assert.True(TestHost.Run(admin, out _, "颜色", id, "RED"));
            Assert.True(TestHost.Run(admin, out _, "caise", id, "true"));
            Assert.Equal("将军", other.RankName);
            Assert.Equal("red", other.RankColor);
            Assert.Contains("[</b><color=#1e90ff>7</color>", other.DisplayNickname);

            // Loads the file again instead of using the in-memory list, so the assert shows the
            // changes were written.
            UserRecord saved = UserRecord.Load().Find(r => r.UserID == other.UserId);
            Assert.Equal(("将军", "red", 7, 0), (saved.RankName, saved.RankColor, saved.Level, saved.CanMoreColor));

            // Once AdminSteamID is set, the command run by `other` fails, the reply contains the
            // configured id and the admin's rank stays empty.
            UserRecord.ELVALINPlugin.Config.AdminSteamID = "admin@steam";
            Assert.False(TestHost.Run(other, out string response, "称号", admin.Id.ToString(), "x"));
            Assert.Contains("admin@steam", response);
            Assert.Equal(string.Empty, admin.RankName);
        }

        [Fact]
        public void EscapeAndRoundEndAddExperienceAndLevelsShowInTheNickname()
        {
            Handlers(TestHost.Reset());
            // Registered here so joins, escapes, round ends and deaths change experience and
            // level.
            等级管理.等级.Register(UserRecord.ELVALINPlugin.Config);
            Player player = TestHost.Join();
            Assert.Equal(1, Record(player).Experience);
            Assert.StartsWith("<color=#00FF00><b>[</b><color=#1e90ff>1</color>", player.DisplayNickname);

            PlayerEvents.OnEscaping(new EscapingEventArgs(player));
            Round.Start();
            Round.EndRound();
            // One escape plus one round end take the player from 1 to 16 experience.
            Assert.Equal(16, Record(player).Experience);

            Player killer = TestHost.Join();
            Record(killer).Experience = 90;
            PlayerEvents.OnDied(new DiedEventArgs(killer, player, null));
            // One kill takes the killer from 90 to 100 experience and to level 2, and the victim
            // from 16 to 19.
            Assert.Equal((19, 100, 2), (Record(player).Experience, Record(killer).Experience, Record(killer).Level));
            等级管理.等级.UnRegister();
        }

        [Fact]
        public void KillsAddPointsToTheKiller()
        {
            Handlers(TestHost.Reset(c => c.积分 = true));
            积分管理.积分.Register(UserRecord.ELVALINPlugin.Config);
            Player killer = TestHost.Join(), human = TestHost.Join(), scp = TestHost.Join(RoleType.Scp173);
            // Each record starts at 1; after a human and an SCP are killed, the killer ends at 36
            // and both victims keep 1.
            Assert.Equal(1, Record(human).JF);
            PlayerEvents.OnDying(new DyingEventArgs(killer, human));
            PlayerEvents.OnDying(new DyingEventArgs(killer, scp));
            scp.Kill("test");
            Assert.Equal((36, 1, 1), (Record(killer).JF, Record(human).JF, Record(scp).JF));
            积分管理.积分.UnRegister();
        }

        [Fact]
        public void WhitelistDisconnectsAPlayerWithoutRecord()
        {
            // With the whitelist on, a player whose record has the rank 白名单 stays; a player with
            // no record is removed, and no record for him is kept or written.
            Handlers(TestHost.Reset(c => c.WhiteEnabled = true));
            UserRecord.GetUser("known@steam", "", "known", null);
            UserRecord.SetRank("known@steam", "白名单");
            Player known = Player.Join("known", "known@steam"), stranger = Player.Join("stranger");
            Assert.Equal(("白名单", true), (known.RankName, Player.List.Contains(known)));
            Assert.DoesNotContain(stranger, Player.List);
            Assert.Null(Record(stranger));
            Assert.DoesNotContain(stranger.UserId, File.ReadAllText(UserRecord.FileName));
        }

        [Fact]
        public void RoundThreadCyclesTheRankColourOfAPlayerWithColoursOn()
        {
            Handlers(TestHost.Reset());
            Player player = TestHost.Join();
            UserRecord.SetMoreColor(player.UserId, true);
            // Started by hand and stored in doThreadRun, so the next Reset kills it.
            UserRecord.ELVALINPlugin.doThreadRun = Timing.RunCoroutine(UserRecord.ELVALINPlugin.RunRoundThread());
            // Waits up to 2 s for a colour from FMoreColor, then up to 5 s for a different one,
            // which shows the colour cycles.
            Assert.True(TestHost.WaitFor(() => UserRecord.FMoreColor.Contains(player.RankColor), 2));
            string first = player.RankColor;
            Assert.True(TestHost.WaitFor(() => player.RankColor != first && UserRecord.FMoreColor.Contains(player.RankColor), 5));
            // Colours are turned off again so no record keeps cycling after this test.
            UserRecord.SetMoreColor(player.UserId, false);
        }

        [Fact]
        public void SaveAllUserQueuesRecordsAndTheUploadThreadTakesThemOff()
        {
            Handlers(TestHost.Reset());
            Player player = TestHost.Join();
            // Cleared so only lines queued by this test are checked.
            UserRecord.PostList.Clear();
            // Leaving runs the Destroying handler, which must write the record to the file.
            player.Leave();
            Assert.Contains(player.UserId, File.ReadAllText(UserRecord.FileName));
            // Queues one line per record; each line starts with the user id and a tab.
            UserRecord.SaveAllUser(null);
            Assert.Contains(UserRecord.PostList, line => line.StartsWith(player.UserId + "\t"));
            (UserRecord.ELVALINPlugin.doThreadPost = new Thread(UserRecord.ELVALINPlugin.RunPostThread) { IsBackground = true }).Start();
            // Waits up to 30 s for the upload thread to take every queued line off PostList; as a
            // background thread it cannot keep the test process alive.
            Assert.True(TestHost.WaitFor(() => UserRecord.PostList.Count == 0, 30));
            UserRecord.ELVALINPlugin.doThreadPost = null;
        }
    }
}
