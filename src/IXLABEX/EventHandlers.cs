/*
 * Handles player and round events from the Exiled event system, using the owning plugin's Config
 * for feature switches. Several handlers coordinate through per-player SessionVariables. Spawning
 * stamps "无延迟" with a tick count, and Hurting reads it to cancel damage for five seconds.
 * Escaping, death and pickup check "RankName_1" and either restore the badge saved under
 * "RankName_0"/"RankColor_0" or drop the marker. UserRecord entries, matched by user ID and server
 * IP, receive experience on escape and round end, and round end saves all users.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using Exiled.API.Enums;
using Exiled.API.Extensions;
using Exiled.API.Features;
using Exiled.API.Features.DamageHandlers;
using Exiled.Events.EventArgs;
using Mirror;
using UnityEngine;
using MEC;
using System.Threading;

namespace IXLABEX
{
    public class EventHandlers
    {

        /// <summary>
        /// Owning plugin, set once by the constructor; handlers read its Config, AddLog, CardItem
        /// table, ShowHint and DoRoundStart through it.
        /// </summary>
        private readonly Plugins plugin;

        public EventHandlers(Plugins plugin)
        {
            this.plugin = plugin;
        }

        /// <summary>
        /// Whitelist gate on join: if WhiteEnabled is on and CheckWhite rejects the user ID, the
        /// connection address is passed to BanHandler with BanType.IP.
        /// </summary>
        public void Joined(JoinedEventArgs ev)
        {
            if (this.plugin.Config.WhiteEnabled)
            {
                string uIPAddress = ev.Player.Connection.address;
                this.plugin.AddLog("PlayerIP" + uIPAddress, "CheckPlayerIPWhite");
                string uUserId = ev.Player.UserId;
                string uUserName = string.Empty;
                // uUserName is filled by reference but is not read afterwards here.
                if (!UserRecord.CheckWhite(uUserId, ref uUserName))
                {
                    this.plugin.AddLog(uUserId + "没有白名单", BanHandler.BanType.UserId.ToString());
                    BanHandler.ProcessBanItem(uIPAddress, BanHandler.BanType.IP);
                }
            }

        }

        public void PlayerDestroying(DestroyingEventArgs ev)
        {
            UserRecord.LeaveUser(ev.Player.UserId);

        }


        /// <summary>
        /// On escape, drops the "沦陷者" marker, restores any saved badge and sets AddExp to 10 on
        /// this player's record for the current server.
        /// </summary>
        public void PlayerEscaping(EscapingEventArgs ev)
        {

            bool flag = ev.Player.SessionVariables.ContainsKey("沦陷者");
            if (flag)
            {
                ev.Player.SessionVariables.Remove("沦陷者");
            }
            // "RankName_1" marks a temporarily replaced badge; the originals are read from
            // "RankName_0" and "RankColor_0", so those keys must exist whenever this one does.
            bool flag2 = ev.Player.SessionVariables.ContainsKey("RankName_1");
            if (flag2)
            {
                ev.Player.SessionVariables.Remove("RankName_1");
                ev.Player.RankName = ev.Player.SessionVariables["RankName_0"].ToString();
                ev.Player.RankColor = ev.Player.SessionVariables["RankColor_0"].ToString();
            }
            // Records are keyed by both UserID and ServerIP, so the same user on another server
            // instance does not match; a missing record ends the handler.
            UserRecord userRecord = UserRecord.UserRecordList.Find((UserRecord x) => x.UserID == ev.Player.UserId && x.ServerIP == Server.IpAddress);
            if (userRecord == null)
            {
                return;
            }
            userRecord.AddExp = 10;

        }

        /// <summary>
        /// Only shows a hint when SCP-207 is used with ColaEnabled; the use itself is not cancelled
        /// here, while Hurting suppresses the Scp207 damage.
        /// </summary>
        public void UsingItem(UsingItemEventArgs ev)
        {
            bool flag = ev.Item.Type == ItemType.SCP207 && this.plugin.Config.ColaEnabled;
            if (flag)
            {
                ev.Player.ShowHint("【再生剂】包含的病毒\n防止该玩家复活无效，再生剂失效！", 3f);
            }

        }

        /// <summary>
        /// SCP players get a hint naming the pressed hotkey; other teams get nothing from this
        /// handler.
        /// </summary>
        public void ProcessingHotkey(ProcessingHotkeyEventArgs ev)
        {
            Player player = ev.Player;
            bool flag = player.Role.Team == Team.SCP;
            if (flag)
            {

                player.ShowHint("您按下了分数查询快捷键-" + ev.Hotkey.ToString() + ",SCP无计分 ", 1f);
            }

        }

        /// <summary>
        /// With FullAmmo on, any magazine holding fewer than 30 rounds is refilled to MaxAmmo (e.g.
        /// 12 of 40 becomes 40); otherwise an empty magazine only triggers a two-second hint.
        /// </summary>
        public void ReloadingWeapon(ReloadingWeaponEventArgs ev)
        {

            bool flag2 = this.plugin.Config.FullAmmo;
            if (flag2)
            {
                bool flag3 = ev.Firearm.Ammo < 30;
                if (flag3)
                {
                    ev.Firearm.Ammo = ev.Firearm.MaxAmmo;
                }
            }
            else
            {
                bool flag = ev.Firearm.Ammo <= 0;
                if (flag)
                {
                    ev.Player.ShowHint("复合" + ev.Firearm.AmmoType.ToString() + "耗尽,请捡取弹药 ", 2f);
                }
            }

        }

        /// <summary>
        /// Same refill rule as ReloadingWeapon; without FullAmmo the hint is shown on every dry
        /// fire regardless of the ammo count.
        /// </summary>
        public void DryfiringWeapon(DryfiringWeaponEventArgs ev)
        {

            bool flag2 = this.plugin.Config.FullAmmo;
            if (flag2)
            {
                bool flag3 = ev.Firearm.Ammo < 30;
                if (flag3)
                {
                    ev.Firearm.Ammo = ev.Firearm.MaxAmmo;
                }
            }
            else
            {
                ev.Player.ShowHint("复合" + ev.Firearm.AmmoType.ToString() + "弹药耗尽,请捡取弹药 ", 3f);
            }

        }

        /// <summary>
        /// Cancels damage in two cases: SCP-207 damage while ColaEnabled, and any damage between
        /// two real players within 5000 ms of the target's spawn stamp.
        /// </summary>
        public void Hurting(HurtingEventArgs ev)
        {


            if (ev.Handler != null && ev.Handler.Type == DamageType.Scp207 && this.plugin.Config.ColaEnabled)
            {
                ev.Amount = 0f;
                ev.IsAllowed = false;
                return;
            }
            // Damage from or to the host (server) object, or with a missing side, is left
            // untouched.
            if (ev.Attacker == null || ev.Attacker.IsHost || ev.Target == null || ev.Target.IsHost)
            {
                return;
            }
            Player player = ev.Target;
            int ticks = Environment.TickCount;
            bool flag = player.SessionVariables.ContainsKey("无延迟");
            if (flag)
            {
                int num = int.Parse(player.SessionVariables["无延迟"].ToString());
                // Example: spawn stamp 100000, hit at 103000 gives 3000, so damage is zeroed and
                // blocked; a hit at 106000 gives 6000, so the stamp is removed and later hits go
                // through without this check.
                bool flag2 = Math.Abs(ticks - num) > 5000;
                if (flag2)
                {
                    player.SessionVariables.Remove("无延迟");
                    return;
                }
                ev.Amount = 0f;
                ev.IsAllowed = false;

            }

        }

        /// <summary>
        /// Restarts the spawn-protection window on every spawn and strips items from SCP roles.
        /// </summary>
        public void Spawning(SpawningEventArgs ev)
        {
            Player player = ev.Player;
            bool flag = player.SessionVariables.ContainsKey("无延迟");
            if (flag)
            {
                // Removed first because Add would throw on an existing key.
                player.SessionVariables.Remove("无延迟");
            }
            // Stored as a string, which Hurting parses back with int.Parse.
            player.SessionVariables.Add("无延迟", Environment.TickCount.ToString());
            bool flag2 = player.IsScp && player.Items.Count > 0;
            if (flag2)
            {
                player.DropItems();
            }

        }


        /// <summary>
        /// Same cleanup as PlayerEscaping for the dying target, but wrapped so any exception, such
        /// as a missing "RankName_0" key, is swallowed.
        /// </summary>
        public void PlayerDie(DiedEventArgs ev)
        {
            try
            {

                bool flag = ev.Target != null && !ev.Target.IsHost;
                if (flag)
                {
                    bool flag2 = ev.Target.SessionVariables.ContainsKey("沦陷者");
                    if (flag2)
                    {
                        ev.Target.SessionVariables.Remove("沦陷者");
                    }
                    bool flag3 = ev.Target.SessionVariables != null && ev.Target.SessionVariables.ContainsKey("RankName_1");
                    if (flag3)
                    {
                        ev.Target.SessionVariables.Remove("RankName_1");
                        ev.Target.RankName = ev.Target.SessionVariables["RankName_0"].ToString();
                        ev.Target.RankColor = ev.Target.SessionVariables["RankColor_0"].ToString();
                    }
                }

            }
            catch
            {
            }
        }
        /// <summary>
        /// Runs round-start housekeeping: restarts the background round coroutine if its heartbeat
        /// is stale, runs DoRoundStart for at most five seconds, and schedules a blackout.
        /// </summary>
        public void OnRoundStart()
        {
            // RunHeartbeat holds a tick count; more than 8000 ms since the last beat counts as
            // stopped, and a new coroutine handle replaces doThreadRun.
            if ((Environment.TickCount - UserRecord.ELVALINPlugin.RunHeartbeat) > 8000)
            {
                UserRecord.ELVALINPlugin.doThreadRun = Timing.RunCoroutine(UserRecord.ELVALINPlugin.RunRoundThread());
            }



            // Skipped while 谁是凶手.Instance.Running is true; otherwise DoRoundStart is killed five
            // seconds after starting if still running.
            if (!谁是凶手.Instance.Running)
            {
                CoroutineHandle handle = Timing.RunCoroutine(this.plugin.DoRoundStart());
                Timing.CallDelayed(5f, delegate ()
                {
                    Timing.KillCoroutines(handle);
                });
            }

            if (UserRecord.ELVALINPlugin.Config.RoomLightEnable)
            {
                // The blackout starts five seconds into the round and uses the configured duration
                // and zone.
                Timing.CallDelayed(5, () =>
                {
                    Exiled.API.Features.Map.TurnOffAllLights(UserRecord.ELVALINPlugin.Config.RoomLightDuration, UserRecord.ELVALINPlugin.Config.RoomLightZone);
                });
            }

        }

        /// <summary>
        /// Loads or creates the user's record on verification, refreshes its IP and applies a
        /// stored badge name and colour only when they are non-empty.
        /// </summary>
        public void PlayerVerified(VerifiedEventArgs ev)
        {
            UserRecord userRecord = UserRecord.GetUser(ev.Player.UserId, ev.Player.IPAddress, ev.Player.Nickname, null);
            bool flag = userRecord != null;
            if (flag)
            {
                userRecord.IP = ev.Player.IPAddress;

                if (userRecord.RankName != string.Empty)
                {
                    ev.Player.RankName = userRecord.RankName;
                }
                if (userRecord.RankColor != string.Empty)
                {
                    ev.Player.RankColor = userRecord.RankColor;
                }
            }
        }


        /// <summary>
        /// While a Class-D player carries the "RankName_1" marker, picking up any CardItem entry
        /// other than O5 destroys the pickup and may grant a random CardItem instead; a role other
        /// than ClassD just clears the marker.
        /// </summary>
        public void PickingUpItem(PickingUpItemEventArgs ev)
        {
            Player ply = ev.Player;
            ItemType itemType = ev.Pickup.Type;
            bool flag = ply.SessionVariables.ContainsKey("RankName_1");
            if (flag)
            {
                bool flag2 = ply.Role != RoleType.ClassD;
                if (flag2)
                {
                    ply.SessionVariables.Remove("RankName_1");
                }
                else
                {
                    bool flag3 = itemType != ItemType.KeycardO5 && Array.IndexOf(this.plugin.CardItem, itemType) >= 0;
                    if (flag3)
                    {
                        ev.Pickup.Destroy();
                        NetworkServer.Destroy(ev.Pickup.Base.gameObject);
                        // Next's upper bound is exclusive, so num ranges from 4 to CardItem.Length
                        // - 1; only indices up to 11 grant an item, though the pickup is destroyed
                        // and denied either way.
                        int num = new System.Random().Next(4, this.plugin.CardItem.Length);
                        bool flag5 = num <= 11;
                        if (flag5)
                        {
                            ply.AddItem(this.plugin.CardItem[num]);
                            bool flag6 = this.plugin.CardItem[num] == ItemType.KeycardO5;
                            // A hint announcing the swap is shown only when the replacement is an
                            // O5 card.
                            if (flag6)
                            {
                                string text = string.Format("{0} 拾取了 {1} 变换成 {2}", ply.Nickname, Functions.ItemNameToChinese(itemType), Functions.ItemNameToChinese(this.plugin.CardItem[num]));
                                this.plugin.ShowHint(ply, text, 3);
                            }
                        }

                        // Denies the original pickup, which has already been destroyed above.
                        ev.IsAllowed = false;
                    }
                }
            }

        }

        /// <summary>
        /// Sets AddExp to 5 on the current-server record of each connected player, then saves all
        /// users.
        /// </summary>
        public void OnRoundEnd(RoundEndedEventArgs ev)
        {
            foreach (GameObject gameObject in PlayerManager.players)
            {
                Player player = Player.Get(gameObject);
                UserRecord userRecord = UserRecord.UserRecordList.Find((UserRecord x) => x.UserID == player.UserId && x.ServerIP == Server.IpAddress);
                bool flag = userRecord != null;
                if (flag)
                {
                    userRecord.AddExp = 5;
                }
            }
            UserRecord.SaveAllUser(null);

        }
    }
}
