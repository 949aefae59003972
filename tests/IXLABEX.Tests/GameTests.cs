/*
 * Drives the plugin's game features through the server events, commands and player actions,
 * checking roles, ranks, hints, broadcasts, ammo and damage. Each test starts with TestHost.Reset,
 * optionally passing a setter for the plugin config, then joins players and registers or
 * subscribes only the handlers it needs before acting. Features with a static Instance keep their
 * state between tests, so a test that sets such state, like 谁是凶手.Instance.Running, sets it back at
 * its end. Effects delayed through MEC coroutines are checked with TestHost.WaitFor rather than at
 * once, and Hurt's result is compared with the damage each rule should let through.
 */
using System;
using System.Linq;
using Exiled.API.Enums;
using Exiled.API.Features;
using Exiled.API.Features.Items;
using Exiled.Events.EventArgs;
using MEC;
using Mirror;
using UnityEngine;
using Xunit;
using PlayerEvents = Exiled.Events.Handlers.Player;
using ServerEvents = Exiled.Events.Handlers.Server;

namespace IXLABEX.Tests
{
    public class GameTests
    {
        // 乔碧萝 is picked at round start among more than 10 players, and a lethal hit makes her SCP-939-89.
        private static (Player qbl, Player[] others) MakeQbl()
        {
            // Register reads the config that Reset has just built with IsQBL on, and all eleven
            // players join before Round.Start so the round-start pick sees them.
            TestHost.Reset(c => c.IsQBL = true);
            乔碧萝.Instance.Register(UserRecord.ELVALINPlugin.Config);
            Player[] players = TestHost.Join(11);
            Round.Start();
            // Single also checks that exactly one of the joined players was chosen.
            Player qbl = players.Single(p => p == 乔碧萝.Instance.QblPlayer);
            Player[] others = players.Where(p => p != qbl).ToArray();
            // The 150-point hit is expected to deal no damage to her at all; it is the trigger
            // that turns her into SCP-939-89 instead of killing her.
            Assert.Equal(0f, TestHost.Hurt(others[0], qbl, 150f));
            return (qbl, others);
        }

        [Fact]
        public void QblIsPickedAndALethalHitMakesHerScp93989()
        {
            (Player qbl, Player[] others) = MakeQbl();
            Assert.Equal(RoleType.Scp93989, qbl.Role.Type);
            // The rank name carries its own colour markup besides the separate red rank colour.
            Assert.Equal(("<color=red>阴间修女</color>", "red"), (qbl.RankName, qbl.RankColor));
            Assert.Contains("成为了乔碧萝", others[0].LastBroadcast());
            // Her own hits deal nothing unless the damage type is Tesla, which lets the full 40
            // through; a hit between two other players stays at 40.
            Assert.Equal(0f, TestHost.Hurt(qbl, others[0], 40f));
            Assert.Equal(40f, TestHost.Hurt(qbl, others[0], 40f, DamageType.Tesla));
            Assert.Equal(40f, TestHost.Hurt(others[0], others[1], 40f));
            // The Cassie line arrives later, so the check polls for it instead of asserting right
            // away.
            Assert.True(TestHost.WaitFor(() => Cassie.Messages.Contains(qbl.Nickname + "是乔碧萝,G键为乔碧萝充能 engaged."), 11));
        }

        [Fact]
        public void RidingQblFollowsHerAndEndsOnDeathDetonationAndRoundEnd()
        {
            (Player qbl, Player[] others) = MakeQbl();
            Player rider = others[0], far = others[1];
            far.Position = new Vector3(100f, 0f, 0f);
            // A player 100 units away is refused with the 4 m message, and Run gives false.
            Assert.False(TestHost.Run(far, out string response, "qbl"));
            Assert.Equal("4米内才可骑乔碧萝", response);
            void Ride()
            {
                // Three units along x keeps the rider inside the 4 m reach; the Chinese alias is
                // used here while qbl is used to stop.
                rider.Position = new Vector3(qbl.Position.x + 3f, qbl.Position.y, qbl.Position.z);
                Assert.True(TestHost.Run(rider, out _, "骑乔碧萝"));
                Assert.True(乔碧萝.Instance.hasQblTarget);
            }

            Ride();
            qbl.Position = new Vector3(50f, 1f, 2f);
            // The rider is expected to be moved onto her exact new position, which happens some
            // time after the move.
            Assert.True(TestHost.WaitFor(() => rider.Position.Equals(qbl.Position), 2));
            // Running qbl again while riding ends the ride.
            TestHost.Run(rider, "qbl");
            Assert.False(乔碧萝.Instance.hasQblTarget);

            Ride();
            rider.Kill("test");
            Assert.False(乔碧萝.Instance.hasQblTarget);
            // Reviving the rider as Class-D lets the next Ride start from a living player.
            rider.SetRole(RoleType.ClassD);

            Ride();
            Warhead.Detonate();
            // Detonation both ends the ride and leaves the rider a spectator.
            Assert.Equal((false, RoleType.Spectator), (乔碧萝.Instance.hasQblTarget, rider.Role.Type));
            rider.SetRole(RoleType.ClassD);

            Ride();
            Round.EndRound();
            // Ending the round clears the ride and also the source player.
            Assert.Equal((false, null), (乔碧萝.Instance.hasQblTarget, 乔碧萝.Instance.QblSourcePlayer));
        }

        [Fact]
        public void ComplaintSetsARankOrListsThePlayers()
        {
            TestHost.Reset();
            Player player = TestHost.Join(), other = TestHost.Join();
            // With the config as Reset leaves it, complaints are off and the command is refused
            // with that message.
            Assert.False(TestHost.Run(player, out string response, "投诉", other.Id.ToString(), "挂机"));
            Assert.Equal("投诉功能未开启!", response);
            UserRecord.ELVALINPlugin.Config.Complain = true;
            UserRecord.ELVALINPlugin.Config.AdminSteamID = player.UserId;
            // Only the player whose UserId equals AdminSteamID may file a complaint; the other
            // player is refused.
            Assert.False(TestHost.Run(other, out _, "投诉", player.Id.ToString(), "挂机"));
            Assert.True(TestHost.Run(player, out _, "投诉", other.Id.ToString(), "挂机"));
            // The complaint reason becomes the target's rank name.
            Assert.Equal("挂机", other.RankName);
            Assert.Equal($"玩家 {other.Nickname} 的称号被设置为挂机", player.LastBroadcast());
            // The listing command gives false, yet its response still carries each player's ID and
            // nickname.
            Assert.False(TestHost.Run(player, out response, "tusu"));
            Assert.Contains($"ID: {other.Id} 称号: {other.Nickname}", response);
        }

        [Fact]
        public void AdminSetsRoomLightAndColour()
        {
            TestHost.Reset(c => c.RoomLightEnable = true);
            Player admin = TestHost.Join(), spectator = TestHost.Join(RoleType.Spectator);
            Room room = admin.CurrentRoom = Map.Rooms[1];
            // A spectator is refused, while the living player may change the room.
            Assert.False(TestHost.Run(spectator, out _, "Room", "1"));
            // An intensity of -1 switches the room's lights off.
            Assert.True(TestHost.Run(admin, out _, "Room", "-1"));
            Assert.False(room.LightsOn);
            // A positive intensity turns the lights back on at once, and the intensity itself is
            // applied later.
            Assert.True(TestHost.Run(admin, out _, "fjlight", "0.5"));
            Assert.True(room.LightsOn);
            Assert.True(TestHost.WaitFor(() => room.FlickerableLightController.LightIntensity == 0.5f, 7));
            // Three values are read as red, green and blue.
            Assert.True(TestHost.Run(admin, out _, "Color", "1", "0", "0.5"));
            Assert.True(TestHost.WaitFor(() => room.Color.Equals(new Color(1f, 0f, 0.5f)), 7));
            // With only two values the command is refused and the room is expected to be white
            // afterwards.
            Assert.False(TestHost.Run(admin, out _, "fjcolor", "0", "1"));
            Assert.Equal(Color.white, room.Color);
        }

        [Fact]
        public void ColaHintAndNoScp207Damage()
        {
            Plugins plugin = TestHost.Reset(c => c.ColaEnabled = true);
            // The handlers are subscribed by hand, so only these two events reach EventHandlers.
            var handlers = new EventHandlers(plugin);
            PlayerEvents.UsingItem += handlers.UsingItem;
            PlayerEvents.Hurting += handlers.Hurting;
            Player player = TestHost.Join();
            PlayerEvents.OnUsingItem(new UsingItemEventArgs(player, player.AddItem(ItemType.SCP207)));
            Assert.Contains("再生剂失效", player.LastHint());
            // SCP-207 damage with no attacker is cancelled completely.
            Assert.Equal(0f, TestHost.Hurt(null, player, 10f, DamageType.Scp207));
        }

        [Fact]
        public void HotkeyHintForScps()
        {
            Plugins plugin = TestHost.Reset();
            PlayerEvents.ProcessingHotkey += new EventHandlers(plugin).ProcessingHotkey;
            Player scp = TestHost.Join(RoleType.Scp106), human = TestHost.Join();
            PlayerEvents.OnProcessingHotkey(new ProcessingHotkeyEventArgs(scp, HotkeyButton.Medical));
            PlayerEvents.OnProcessingHotkey(new ProcessingHotkeyEventArgs(human, HotkeyButton.Medical));
            // An SCP gets the score hint naming the key, trailing space included, and a human gets
            // no hint at all.
            Assert.Equal("您按下了分数查询快捷键-Medical,SCP无计分 ", scp.LastHint());
            Assert.Null(human.LastHint());
        }

        [Fact]
        public void ReloadAndDryFireRefillWithFullAmmoElseWarn()
        {
            Plugins plugin = TestHost.Reset(c => c.FullAmmo = true);
            var handlers = new EventHandlers(plugin);
            PlayerEvents.ReloadingWeapon += handlers.ReloadingWeapon;
            PlayerEvents.DryfiringWeapon += handlers.DryfiringWeapon;
            Player player = TestHost.Join();
            var gun = (Firearm)player.AddItem(ItemType.GunE11SR);
            gun.Ammo = 5;
            // With FullAmmo on, reloading from 5 fills the gun to MaxAmmo, and so does dry firing
            // from 0.
            PlayerEvents.OnReloadingWeapon(new ReloadingWeaponEventArgs(player, gun));
            Assert.Equal(gun.MaxAmmo, gun.Ammo);
            gun.Ammo = 0;
            PlayerEvents.OnDryfiringWeapon(new DryfiringWeaponEventArgs(player, gun));
            Assert.Equal(gun.MaxAmmo, gun.Ammo);

            plugin.Config.FullAmmo = false;
            gun.Ammo = 0;
            PlayerEvents.OnReloadingWeapon(new ReloadingWeaponEventArgs(player, gun));
            // With FullAmmo off the gun stays empty, and the reload and dry-fire hints differ in
            // wording.
            Assert.Equal("复合Nato556耗尽,请捡取弹药 ", player.LastHint());
            PlayerEvents.OnDryfiringWeapon(new DryfiringWeaponEventArgs(player, gun));
            Assert.Equal("复合Nato556弹药耗尽,请捡取弹药 ", player.LastHint());
            Assert.Equal(0, gun.Ammo);
        }

        [Fact]
        public void SpawnProtectionForFiveSecondsAndScpsDropTheirItems()
        {
            Plugins plugin = TestHost.Reset();
            var handlers = new EventHandlers(plugin);
            PlayerEvents.Spawning += handlers.Spawning;
            PlayerEvents.Hurting += handlers.Hurting;
            Player attacker = TestHost.Join(), player = TestHost.Join();
            // A freshly joined player takes no damage.
            Assert.Equal(0f, TestHost.Hurt(attacker, player, 30f));
            // 无延迟 holds an Environment.TickCount stamp as a string; 6000 ms in the past is beyond
            // the five-second window, so the 30 gets through and the key is removed.
            player.SessionVariables["无延迟"] = (Environment.TickCount - 6000).ToString();
            Assert.Equal(30f, TestHost.Hurt(attacker, player, 30f));
            Assert.False(player.SessionVariables.ContainsKey("无延迟"));

            player.AddItem(ItemType.Medkit);
            // Becoming SCP-049 empties the inventory and leaves the medkit on the map as a pickup.
            player.SetRole(RoleType.Scp049);
            Assert.Empty(player.Items);
            Assert.Contains(Map.Pickups, p => p.Type == ItemType.Medkit);
        }

        [Fact]
        public void RoundStartResetsPlayersAfterTwoSecondsAndTurnsLightsOffAfterFive()
        {
            // Only Map.Rooms[1] is expected to go dark while Rooms[0] stays lit, so the zone
            // setting picks which rooms go off.
            Plugins plugin = TestHost.Reset(c => { c.RoomLightEnable = true; c.RoomLightZone = ZoneType.HeavyContainment; c.RoomLightDuration = 60f; });
            ServerEvents.RoundStarted += new EventHandlers(plugin).OnRoundStart;
            Player classD = TestHost.Join(), mtf = TestHost.Join(RoleType.NtfSergeant);
            Round.Start();
            // Class-D is expected to get NoClip_Sta within the wait, while the MTF player never
            // does.
            Assert.True(TestHost.WaitFor(() => classD.SessionVariables.ContainsKey("NoClip_Sta"), 4));
            Assert.False(mtf.SessionVariables.ContainsKey("NoClip_Sta"));
            Assert.True(TestHost.WaitFor(() => !Map.Rooms[1].LightsOn, 5));
            Assert.True(Map.Rooms[0].LightsOn);
        }

        [Fact]
        public void RoundTimeOutEndsTheRoundAsADraw()
        {
            // A time limit of 0 makes the round end at the thread's first check.
            Plugins plugin = TestHost.Reset(c => { c.回合超时结束 = true; c.回合超时结束时间 = 0f; });
            Player[] players = TestHost.Join(3).Append(TestHost.Join(RoleType.Spectator)).ToArray();
            Round.Start();
            // The round thread is started by hand, and its handle is kept in doThreadRun.
            plugin.doThreadRun = Timing.RunCoroutine(plugin.RunRoundThread());
            Assert.True(TestHost.WaitFor(() => !Round.IsStarted, 6));
            // Every player, including the one who joined as a spectator, ends as a spectator.
            Assert.All(players, p => Assert.Equal(RoleType.Spectator, p.Role.Type));
            Assert.Contains("回合结束时间已到,比赛被强制结束并判平局!", players[0].Broadcasts);
        }

        [Fact]
        public void WhoIsTheMurdererDamageAmmoAndEscapeRules()
        {
            TestHost.Reset(c => c.娱乐_谁是凶手 = true);
            谁是凶手.Instance.Register(UserRecord.ELVALINPlugin.Config);
            // Running is set directly, so sides come from the SessionVariables below instead of
            // from a round start.
            谁是凶手.Instance.Running = true;
            Player guard = TestHost.Join(), mate = TestHost.Join(), murderer = TestHost.Join(), outsider = TestHost.Join();
            guard.SessionVariables["谁是凶手"] = mate.SessionVariables["谁是凶手"] = "守卫";
            murderer.SessionVariables["谁是凶手"] = "无间道";
            // Players on the same side deal 0 to each other, a player with no side deals 0 to the
            // murderer, and the guard deals the full 20 to the murderer.
            Assert.Equal(0f, TestHost.Hurt(guard, mate, 20f));
            Assert.Equal(0f, TestHost.Hurt(outsider, murderer, 20f));
            Assert.Equal(20f, TestHost.Hurt(guard, murderer, 20f));

            // The gun belongs to no player; a guard's dry fire refills the AK to 30, while a
            // murderer's reload leaves it at 3.
            var gun = new Firearm(ItemType.GunAK) { Ammo = 3 };
            PlayerEvents.OnDryfiringWeapon(new DryfiringWeaponEventArgs(guard, gun));
            Assert.Equal(30, gun.Ammo);
            gun.Ammo = 3;
            PlayerEvents.OnReloadingWeapon(new ReloadingWeaponEventArgs(murderer, gun));
            Assert.Equal(3, gun.Ammo);

            var escaping = new EscapingEventArgs(guard);
            PlayerEvents.OnEscaping(escaping);
            // A guard may not escape.
            Assert.False(escaping.IsAllowed);
            // Setting the murderer's record to level 4 lets the escape through and prefixes [Lv.4]
            // to the display nickname.
            UserRecord.GetUser(murderer.UserId, "", murderer.Nickname, null).Level = 4;
            PlayerEvents.OnEscaping(escaping = new EscapingEventArgs(murderer));
            Assert.True(escaping.IsAllowed);
            Assert.Equal("[Lv.4]" + murderer.Nickname, murderer.DisplayNickname);
            // Running is reset because Instance is shared with the other tests.
            谁是凶手.Instance.Running = false;
        }

        [Fact]
        public void FunctionsHelpers()
        {
            TestHost.Reset();
            Player player = TestHost.Join(), other = TestHost.Join();
            Assert.Equal(("AK", "九尾狐队长", "混沌分裂者"), (Functions.ItemNameToChinese(ItemType.GunAK),
                Functions.RoleNameToChinese(RoleType.NtfCaptain), Functions.TeamNameToChinese(Team.CHI)));
            // ChooseItem must give a value that ItemType defines.
            Assert.True(Enum.IsDefined(Functions.ChooseItem()));

            Functions.ResetBadge(player, "徽章", "pink");
            Functions.ResetBadge(player, "徽章2");
            Functions.SetScore(player, 3);
            Functions.SetScore(player, 5);
            // The second badge, given without a colour, replaces the first with white, and
            // SetScore stores 5 rather than adding it to the earlier 3.
            Assert.Equal(("徽章2", "white", "徽章2", 5), (player.RankName, player.RankColor, player.SessionVariables["玛卡巴卡"], player.SessionVariables["游戏计分"]));

            player.AddItem(ItemType.Coin);
            player.AddItem(ItemType.Radio);
            // Only the coin is removed after the delay; the radio stays.
            Timing.RunCoroutine(Functions.DelayRemoveItem(player, ItemType.Coin));
            Assert.True(TestHost.WaitFor(() => player.Items.Count == 1, 4));
            Assert.Equal(ItemType.Radio, player.Items[0].Type);

            Functions.SetPlayerScale(player, 2f, 3f);
            // SetPlayerScale(2, 3) gives (2, 3, 2): the first value is used for both x and z.
            Assert.Equal(new Vector3(2f, 3f, 2f), player.GameObject.transform.localScale);
            // The other player's connection gets a destroy message and then a respawn that carries
            // the new scale.
            Assert.Contains(other.Connection.Sent, m => m is ObjectDestroyMessage);
            Assert.Contains(new Vector3(2f, 3f, 2f), other.Connection.Sent.OfType<Vector3>());

            Functions.TextToPlayerHintInSAY("公告", 0.2f);
            Assert.EndsWith("公告\n", other.LastHint());
            // The hint text ends with a newline, and TextDataVar is emptied after the 0.2 s time.
            Assert.True(TestHost.WaitFor(() => UserRecord.TextDataVar == string.Empty, 2));

            Functions.Broadcast("广播");
            Assert.Equal("广播", other.LastBroadcast());
            Functions.Broadcast(string.Empty);
            // An empty broadcast leaves the other player with no recorded broadcasts at all, not
            // just an empty one.
            Assert.Empty(other.Broadcasts);
        }
    }
}
