/*
 * Checks the custom roles 燕双鹰, 保安队长, SCP-035 and SCP-1048-A: how each is created, its rank and
 * role, its damage and pickup rules, and how death or a second death undoes it. Most features are
 * registered through their static Instance with the config that Reset built, and UnRegister runs
 * at the end so no handlers carry over into other tests. SCP_Role.IsRole, looked up by UserId,
 * confirms who holds a role. ServerEvents.OnWaitingForPlayers is raised first where per-round
 * limits matter.
 */
using System.Linq;
using Exiled.API.Extensions;
using Exiled.API.Features;
using Exiled.API.Features.Items;
using Exiled.Events.EventArgs;
using Respawning;
using Xunit;
using PlayerEvents = Exiled.Events.Handlers.Player;
using ServerEvents = Exiled.Events.Handlers.Server;

namespace IXLABEX.Tests
{
    public class RoleTests
    {
        [Fact]
        public void AdminBecomes燕双鹰()
        {
            TestHost.Reset(c => c.启用燕双鹰 = true);
            Player admin = TestHost.Join();
            // The command turns the admin into an NTF captain with the role's rank and colour, and
            // Cassie announces a chaos respawn.
            Assert.True(TestHost.Run(admin, out _, "变燕双鹰"));
            Assert.Equal((RoleType.NtfCaptain, "燕双鹰", "#2959FF"), (admin.Role.Type, admin.RankName, admin.RankColor));
            Assert.Contains("欢迎加入本服最强战斗双鹰燕双鹰", admin.LastBroadcast());
            Assert.Contains("Chaos insurgency Has been respawned", Cassie.Messages);
            Assert.True(SCP_Role.IsRole(admin.UserId, SCP_Role.RoleName.燕双鹰));
        }

        [Fact]
        public void MtfWaveBrings燕双鹰NotWhileOneLivesAtMostTwiceARound()
        {
            TestHost.Reset(c => { c.启用燕双鹰 = true; c.燕双鹰数量 = 1; });
            燕双鹰.Instance.Register(UserRecord.ELVALINPlugin.Config);
            ServerEvents.OnWaitingForPlayers();
            Player[] players = TestHost.Join(6, RoleType.Spectator);
            // Wave raises a respawn for all six spectators and returns those who then hold the
            // role.
            Player[] Wave(SpawnableTeamType team)
            {
                ServerEvents.OnRespawningTeam(new RespawningTeamEventArgs(players.ToList(), team));
                return players.Where(p => SCP_Role.IsRole(p.UserId, SCP_Role.RoleName.燕双鹰)).ToArray();
            }
            // A chaos wave brings none; an NTF wave brings exactly one.
            Assert.Empty(Wave(SpawnableTeamType.ChaosInsurgency));
            Player first = Assert.Single(Wave(SpawnableTeamType.NineTailedFox));
            // A second NTF wave adds no one while the first still lives.
            Assert.Same(first, Assert.Single(Wave(SpawnableTeamType.NineTailedFox)));
            first.Kill("test");
            first.SetRole(RoleType.ChaosRifleman);
            // After the first dies, the next NTF wave makes a new one as an NTF captain.
            Player second = Assert.Single(Wave(SpawnableTeamType.NineTailedFox));
            Assert.Equal(RoleType.NtfCaptain, second.Role.Type);
            second.Kill("test");
            // A third NTF wave brings none, since two have already come this round.
            Assert.Empty(Wave(SpawnableTeamType.NineTailedFox));
            燕双鹰.Instance.UnRegister();
        }

        [Fact]
        public void 燕双鹰DamageRulesPickupsAndDeath()
        {
            TestHost.Reset(c => c.启用燕双鹰 = true);
            燕双鹰.Instance.Register(UserRecord.ELVALINPlugin.Config);
            Player eagle = TestHost.Join(), scp = TestHost.Join(RoleType.Scp049), classD = TestHost.Join();
            燕双鹰.Instance.CreateScp2Eagle(eagle);
            // A 120 hit from an SCP is cut to 50, and the SCP is left at 90 health.
            Assert.Equal(50f, TestHost.Hurt(scp, eagle, 120f));
            Assert.Equal(90f, scp.Health);
            // A Class-D's 100 hit is cut to about 30, checked to three decimal places, and the
            // Class-D is left at 98 health.
            Assert.Equal(30f, TestHost.Hurt(classD, eagle, 100f), 3);
            Assert.Equal(98f, classD.Health);
            eagle.CurrentItem = eagle.AddItem(ItemType.GunCOM18);
            // With a COM-18 the eagle deals either 35 or 200; with an E-11 his 10 becomes 15.
            Assert.Contains(TestHost.Hurt(eagle, classD, 10f), new[] { 35f, 200f });
            eagle.CurrentItem = eagle.AddItem(ItemType.GunE11SR);
            Assert.Equal(15f, TestHost.Hurt(eagle, classD, 10f));

            var pickup = new PickingUpItemEventArgs(eagle, new Pickup(ItemType.Medkit));
            PlayerEvents.OnPickingUpItem(pickup);
            // The eagle may not pick up a medkit.
            Assert.False(pickup.IsAllowed);

            eagle.Kill("test");
            Assert.Equal(string.Empty, eagle.RankName);
            // Death clears the rank and is broadcast to the others.
            Assert.Contains("死在了这里", classD.LastBroadcast());
            燕双鹰.Instance.UnRegister();
        }

        [Fact]
        public void Guard保安队长SurvivesFirstDeathAndLosesRankAtTheSecond()
        {
            TestHost.Reset(c => c.IsGuard = true);
            保安队长.Instance.Register(UserRecord.ELVALINPlugin.Config);
            ServerEvents.OnWaitingForPlayers();
            Player[] players = TestHost.Join(10);
            Round.Start();
            // One of the ten players is expected to get the role soon after round start, and that
            // player is the only NTF specialist.
            Assert.True(TestHost.WaitFor(() => players.Any(p => SCP_Role.IsRole(p.UserId, 保安队长.roleName)), 3));
            Player guard = players.Single(p => p.Role == RoleType.NtfSpecialist);

            guard.Health = 10f;
            guard.Kill("test");
            Assert.Equal(RoleType.NtfSpecialist, guard.Role.Type);
            // The first death is survived: the guard keeps his role, moves to a facility-guard
            // spawn point and is left at 50 health.
            Assert.Equal(RoleType.FacilityGuard.GetRandomSpawnProperties().Item1, guard.Position);
            Assert.Equal(50f, guard.Health);

            guard.RankName = "保安队长";
            guard.Kill("test");
            // Dying with the rank set kills him for real and clears the rank.
            Assert.Equal((RoleType.Spectator, ""), (guard.Role.Type, guard.RankName));
            // After that, another player can still be made the guard.
            Assert.True(保安队长.Instance.CreateGuard(players.First(p => p != guard)));
            保安队长.Instance.UnRegister();
        }

        [Fact]
        public void AdminMakesAPlayerScp035()
        {
            TestHost.Reset(c => c.IsScp035 = true);
            Player admin = TestHost.Join(), target = TestHost.Join();
            // The command needs a third argument; with only the target's id it is refused.
            Assert.False(TestHost.Run(admin, out _, "scp35", target.Id.ToString()));
            Assert.True(TestHost.Run(admin, out _, "scp35", target.Id.ToString(), "x"));
            Assert.Equal(("SCP-035", "red"), (target.RankName, target.RankColor));
            Assert.True(SCP_Role.IsRole(target.UserId, SCP_Role.RoleName.SCP035));
        }

        [Fact]
        public void RoundStartWithEnoughPlayersMakesScp035AndDeathUndoesIt()
        {
            TestHost.Reset(c => { c.IsScp035 = true; c.Scp035Limit = 3; });
            Scp035.Instance.Register(UserRecord.ELVALINPlugin.Config);
            Player scp = TestHost.Join(RoleType.Scp173);
            Player[] humans = TestHost.Join(1);
            Round.Start();
            // Two players fall short of the limit of 3, so no one becomes SCP-035.
            Assert.Equal(string.Empty, humans[0].RankName);
            Round.EndRound();
            humans = humans.Append(TestHost.Join()).ToArray();
            Round.Start();
            // With three players exactly one human becomes SCP-035, and the SCP does not.
            Player scp035 = Assert.Single(humans, p => p.RankName == "SCP-035");
            Assert.Equal(string.Empty, scp.RankName);
            scp035.Kill("test");
            Assert.Equal(string.Empty, scp035.RankName);
            Scp035.Instance.UnRegister();
        }

        [Fact]
        public void RoundStartMakesAClassDScp1048AndDeathUndoesIt()
        {
            TestHost.Reset(c => c.启用SCP1048 = true);
            SCP1048_A.Instance.Register();
            Player scientist = TestHost.Join(RoleType.Scientist), classD = TestHost.Join();
            Round.Start();
            // The Class-D becomes SCP-1048-A at half height, and the scientist is left alone.
            Assert.Equal("SCP-1048-A", classD.RankName);
            Assert.Equal(0.5f, classD.GameObject.transform.localScale.y);
            Assert.Equal(string.Empty, scientist.RankName);
            classD.Kill("test");
            // Death restores the full height and clears the rank.
            Assert.Equal((1f, ""), (classD.GameObject.transform.localScale.y, classD.RankName));
            SCP1048_A.Instance.UnRegister();
        }
    }
}
