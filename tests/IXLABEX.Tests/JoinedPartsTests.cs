/*
 * Checks features that hook several events at once: SCP-181 keycard luck, the rebel command, chat
 * hints, the 谁是凶手 game, and the CSGO and 花生危机 modes. Each test resets the host, registers the
 * feature or subscribes its handlers, joins players and starts the round, then acts through
 * commands, hurts and raised events. Round start, game end and hint expiry happen later on
 * coroutines, so those checks poll with TestHost.WaitFor, and Round.EndRound followed by
 * Round.Start is used to run a second round on the same players.
 */
using System;
using System.Linq;
using System.Reflection;
using Exiled.API.Features;
using Exiled.API.Features.Items;
using Exiled.Events.EventArgs;
using IXLABEX.娱乐;
using Xunit;
using PlayerEvents = Exiled.Events.Handlers.Player;
using ServerEvents = Exiled.Events.Handlers.Server;
using WarheadEvents = Exiled.Events.Handlers.Warhead;

namespace IXLABEX.Tests
{
    public class JoinedPartsTests
    {
        [Fact]
        public void Scp181GetsKeycardLuckAndTheOldRankBackOnEscapeOrDeath()
        {
            Plugins plugin = TestHost.Reset(c => c.SCP181Enabled = true);
            var handlers = new EventHandlers(plugin);
            ServerEvents.RoundStarted += handlers.OnRoundStart;
            PlayerEvents.PickingUpItem += handlers.PickingUpItem;
            PlayerEvents.Escaping += handlers.PlayerEscaping;
            PlayerEvents.Died += handlers.PlayerDie;
            Player scp181 = TestHost.Join(), other = TestHost.Join();
            // The rank set before the round is the one expected back after escape or death.
            scp181.RankName = "老兵";
            scp181.RankColor = "red";
            Round.Start();
            // The first joined player becomes SCP-181 with a silver rank, and the second player's
            // rank stays empty.
            Assert.True(TestHost.WaitFor(() => scp181.RankName == "宝石分部冰箱", 4));
            Assert.Equal(("silver", ""), (scp181.RankColor, other.RankName));

            var card = new Pickup(ItemType.KeycardScientist);
            var ev = new PickingUpItemEventArgs(scp181, card);
            PlayerEvents.OnPickingUpItem(ev);
            // The keycard pickup is blocked and removed from the map, and every item the player
            // holds must be one of CardItem's fifth to twelfth entries.
            Assert.False(ev.IsAllowed);
            Assert.DoesNotContain(card, Map.Pickups);
            Assert.All(scp181.Items, i => Assert.Contains(i.Type, plugin.CardItem.Skip(4).Take(8)));

            PlayerEvents.OnEscaping(new EscapingEventArgs(scp181));
            Assert.Equal(("老兵", "red"), (scp181.RankName, scp181.RankColor));

            Round.EndRound();
            Round.Start();
            // A second round picks the same player again, and death gives the old rank back just
            // as escape did.
            Assert.True(TestHost.WaitFor(() => scp181.RankName == "宝石分部冰箱", 4));
            scp181.Kill("test");
            Assert.Equal(("老兵", "red"), (scp181.RankName, scp181.RankColor));
        }

        [Fact]
        public void RebelIsListedAndHurtForOneHpByNonScps()
        {
            TestHost.Reset(c => c.造反 = true);
            造反功能.造反.Register(UserRecord.ELVALINPlugin.Config);
            Player rebel = TestHost.Join(), mtf = TestHost.Join(RoleType.NtfSergeant), scp = TestHost.Join(RoleType.Scp049);
            // The rebel command is refused before the round starts.
            Assert.False(TestHost.Run(rebel, out _, "造反"));
            Round.Start();
            Assert.True(TestHost.Run(rebel, out string response, "造反"));
            Assert.Contains(rebel.Nickname, rebel.LastBroadcast());
            // Any player can list the current rebels with the short command.
            Assert.True(TestHost.Run(mtf, out response, "反"));
            Assert.Equal("当前叛变:   " + rebel.Nickname, response);

            // Damage between the rebel and a non-SCP human is cut to 1 in both directions, while
            // hits to or from an SCP stay at 50.
            Assert.Equal(1f, TestHost.Hurt(mtf, rebel, 50f));
            Assert.Equal(1f, TestHost.Hurt(rebel, mtf, 50f));
            Assert.Equal(50f, TestHost.Hurt(scp, rebel, 50f));
            Assert.Equal(50f, TestHost.Hurt(rebel, scp, 50f));
        }

        [Fact]
        public void ChatHintReachesEveryoneAndGoesAfterFiveSeconds()
        {
            TestHost.Reset();
            Player[] players = TestHost.Join(2);
            Assert.False(TestHost.Run(players[0], out _, "say"));
            Assert.True(TestHost.Run(players[0], out _, "say", "hi<b>"));
            // Angle brackets are swapped for full-width ones, so the message carries no rich-text
            // tags.
            Assert.All(players, p => Assert.Contains("hi＜b＞", p.LastHint()));
            // Every hint is expected to be emptied within the wait.
            Assert.True(TestHost.WaitFor(() => players.All(p => p.LastHint() == string.Empty), 7));
            Assert.True(TestHost.Run(players[1], out _, "say", "again"));
            // A new message, sent here by the other player, is shown with a leading dot.
            Assert.StartsWith("·", players[0].LastHint());
        }

        [Fact]
        public void WhoIsTheMurdererAssignsSidesEndsWhenASideDiesOutAndClearsTheList()
        {
            TestHost.Reset(c => c.娱乐_谁是凶手 = true);
            谁是凶手.Instance.Register(UserRecord.ELVALINPlugin.Config);
            Player guard = TestHost.Join(RoleType.Scp173), mtf = TestHost.Join(RoleType.NtfPrivate), scientist = TestHost.Join(RoleType.Scientist);
            // With only three players the game command is refused, and after two Class-D join the
            // guess command is accepted.
            Assert.False(TestHost.Run(guard, out _, "game"));
            Player[] classD = TestHost.Join(2);
            Assert.True(TestHost.Run(guard, out _, "guess"));
            var entry = new ELVALIN();
            // The added entry is expected to be removed from ELVALIN_List some time after the game
            // ends.
            ELVALIN.YZHplugin.ELVALIN_List.Add(entry);
            // Friendly fire is saved so it can be checked as restored once the game ends.
            bool friendlyFire = Server.FriendlyFire;
            Round.Start();
            Assert.True(TestHost.WaitFor(() => guard.SessionVariables.ContainsKey("谁是凶手"), 4));
            // The SCP-173 player becomes the guard and a Class-D, the MTF player becomes the
            // protector, and the Class-D players and the scientist become murderers.
            Assert.Equal(("守卫", RoleType.ClassD), ((string)guard.SessionVariables["谁是凶手"], guard.Role.Type));
            Assert.Equal("保护者", mtf.SessionVariables["谁是凶手"]);
            Assert.All(classD.Append(scientist), p => Assert.Equal("无间道", p.SessionVariables["谁是凶手"]));

            guard.Kill("test");
            // Killing the only guard ends the game, since his side has died out.
            Assert.True(TestHost.WaitFor(() => !谁是凶手.Instance.Running, 6));
            Assert.Contains(mtf.Broadcasts, b => b.StartsWith("ClassD阵营全部死亡"));
            // The winners are listed with the scientist first and then the Class-D players, joined
            // by " , ".
            Assert.Equal(string.Join(" , ", classD.Prepend(scientist).Select(p => p.Nickname)) + "胜利 :*_*:恭喜胜利玩家赢得金钱.", mtf.LastBroadcast());
            Assert.Equal((friendlyFire, false), (Server.FriendlyFire, Round.IsLocked));
            Assert.All(Player.List, p => Assert.False(p.SessionVariables.ContainsKey("谁是凶手")));
            // The private Spawning delegate is read by reflection to check that OnPlayerSpawning
            // was unsubscribed; a null delegate counts as no handlers.
            var spawning = (Delegate)typeof(PlayerEvents).GetField("Spawning", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(spawning?.GetInvocationList() ?? new Delegate[0], d => d.Method.Name == "OnPlayerSpawning");
            Assert.True(TestHost.WaitFor(() => !ELVALIN.YZHplugin.ELVALIN_List.Contains(entry), 10));
        }

        [Fact]
        public void CsgoStartsTheRoundAndEndsItWhenATeamIsGone()
        {
            TestHost.Reset();
            Player player = TestHost.Join(RoleType.NtfPrivate);
            // A single MTF player starts the mode, and the round is expected to end on its own
            // because the other team is empty.
            Assert.True(TestHost.Run(player, out _, "csgo"));
            Assert.True(TestHost.WaitFor(() => Round.IsStarted, 6));
            Assert.Contains("O-5-CSGO计划启动", player.Broadcasts);
            Assert.True(TestHost.WaitFor(() => !Round.IsStarted, 10));
            Assert.Contains("<i><b>游戏结束</b></i>", player.Broadcasts);
        }

        [Fact]
        public void PeanutCrisisBlocksStoppingTheWarheadWhileItRuns()
        {
            TestHost.Reset();
            Player player = TestHost.Join(RoleType.NtfPrivate);
            Assert.True(TestHost.Run(player, out _, "花生危机"));
            Assert.True(TestHost.WaitFor(() => Round.IsStarted, 6));
            Assert.Contains("比赛开始 - 90秒后散布剧毒", player.Broadcasts);
            var stopping = new StoppingEventArgs(player);
            WarheadEvents.OnStopping(stopping);
            // Stopping the warhead is refused while the mode runs.
            Assert.False(stopping.IsAllowed);

            Round.EndRound();
            // After the round ends, the mode finishes its win check within the wait, and stopping
            // is allowed again.
            Assert.True(TestHost.WaitFor(() => !花生危机.Instance.Running, 45));
            Assert.Contains("<i><b>检查胜利条件</b></i>", player.Broadcasts);
            stopping = new StoppingEventArgs(player);
            WarheadEvents.OnStopping(stopping);
            Assert.True(stopping.IsAllowed);
        }
    }
}
