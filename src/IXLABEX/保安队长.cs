/*
 * Turns one random non-SCP player into an NTF-armed security captain one second after the round
 * starts, if at least ten players are online. The player is tagged through SCP_Role, and their
 * stamina use is switched off half a second later. The captain survives their first death: the
 * death is cancelled, they are moved to a facility guard spawn point, and their health is raised
 * to at least 50. The second death goes through, restores stamina, clears the rank with
 * 乔碧萝.SetRank and frees the slot. DeadCount and 创建保安 are reset on WaitingForPlayers, which allows
 * one captain at a time per round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Exiled.API.Extensions;
using Exiled.API.Features;
using Exiled.API.Enums;
using MEC;

using Exiled.Events.EventArgs;

namespace IXLABEX
{
    public class 保安队长
    {
        public const SCP_Role.RoleName roleName = SCP_Role.RoleName.保安队长;

        private bool enable = true;
        public static 保安队长 Instance = new 保安队长();
        /// <summary>
        /// Static, so it is shared by every instance. A value of 0 means the captain's next death
        /// will still be cancelled.
        /// </summary>
        public static int DeadCount = 0;
        private bool 创建保安 = false;
        /// <summary>
        /// Compared with &gt;=, so exactly ten online players is already enough.
        /// </summary>
        private int limit = 10;
        private void Reset()
        {
            保安队长.DeadCount = 0;
            this.创建保安 = false;
        }
        private void RoundStarted()
        {
            // Creation runs one second after the RoundStarted event rather than inside it.
            Timing.CallDelayed(1f, delegate
            {
                this.CreateGuard();
            });
        }
        /// <summary>
        /// 创建保安队
        /// </summary>
        /// <returns></returns>
        public bool CreateGuard(Player player)
        {
            // Refuses a player who already holds an SCP_Role role, and refuses anyone while a
            // captain exists. The flag is set before any role change, so a second call made
            // meanwhile is refused too.
            bool flag = !SCP_Role.IsRole(player.UserId) && !this.创建保安;
            bool flag2;
            if (flag)
            {
                this.创建保安 = true;
                SCP_Role.DelRoleByPlayer(player.UserId);
                // A spectator first gets a normal NtfSpecialist spawn; every chosen player then
                // receives the role again with the third argument true.
                bool flag3 = player.Role == RoleType.Spectator;
                if (flag3)
                {
                    player.SetRole(RoleType.NtfSpecialist, SpawnReason.ForceClass, false);
                }
                player.SetRole(RoleType.NtfSpecialist, SpawnReason.ForceClass, true);
                string roleTag = "GUARD_ROLE_TAG";
                Common.SendHintSCP("保安队长 击杀保安队长将胜利", player, "GUARD_HINT_TEXT", 6);
                SCP_Role.AddRole(player.UserId, SCP_Role.RoleName.保安队长, roleTag, true);
                // Stamina is switched off half a second later, after the role-change calls above.
                Timing.CallDelayed(0.5f, delegate
                {
                    player.IsUsingStamina = false;
                });
                flag2 = true;
            }
            else
            {
                flag2 = false;
            }
            return flag2;
        }

        /// <summary>
        /// 触发死亡事件
        /// </summary>
        /// <param name="b"></param>
        private void OnPlayerDying(DyingEventArgs ev)
        {
            bool flag = this.enable && SCP_Role.IsRole(ev.Target.UserId, SCP_Role.RoleName.保安队长);
            if (flag)
            {
                // The first death is cancelled, and the counter moves to 1, so only one rescue
                // happens per reset.
                bool flag2 = 保安队长.DeadCount == 0;
                if (flag2)
                {
                    保安队长.DeadCount = 1;
                    ev.IsAllowed = false;
                    ev.Target.Position = RoleType.FacilityGuard.GetRandomSpawnProperties().Item1;
                    // Health is only raised, never lowered: 20 becomes 50, and 80 stays 80.
                    bool flag3 = ev.Target.Health < 50f;
                    if (flag3)
                    {
                        ev.Target.Health = 50f;
                    }
                    ev.Target.ShowHint("游戏不会因为你的死亡而终止", 3f);
                }
                else
                {
                    // On the second death ev.IsAllowed stays true, so the death goes through. The
                    // slot is freed, so the public CreateGuard(player) may create another captain
                    // later in the round.
                    ev.Target.IsUsingStamina = true;
                    乔碧萝.Instance.SetRank(string.Empty, string.Empty, ev.Target);
                    this.创建保安 = false;
                }
            }
        }


        public void Register(ELVALIN_Config Config)
        {
            this.enable = Config.IsGuard;
            bool flag = this.enable;
            if (flag)
            {
                Exiled.Events.Handlers.Server.WaitingForPlayers += this.Reset;
                Exiled.Events.Handlers.Server.RoundStarted += this.RoundStarted;
                Exiled.Events.Handlers.Player.Dying += this.OnPlayerDying;
            }
        }

        public void UnRegister()
        {
            bool flag = this.enable;
            if (flag)
            {
                Exiled.Events.Handlers.Server.WaitingForPlayers -= this.Reset;
                Exiled.Events.Handlers.Server.RoundStarted -= this.RoundStarted;
                Exiled.Events.Handlers.Player.Dying -= this.OnPlayerDying;
            }
        }

        /// <summary>
        /// 创建保安队长
        /// </summary>
        /// <returns></returns>
        private void CreateGuard()
        {
            bool flag = this.enable && Player.List.Count() >= this.limit;
            if (flag)
            {
                bool flag2 = Exiled.API.Features.Player.List != null && Exiled.API.Features.Player.List.Count() > 0;
                if (flag2)
                {
                    IEnumerable<Player> list = Exiled.API.Features.Player.List.ToList();
                    bool flag3 = list != null && list.Count() > 0;
                    if (flag3)
                    {
                        List<Player> list2 = list.ToList();
                        bool flag4 = list2 != null && list2.Count > 0;
                        if (flag4)
                        {
                            // Uses the same seed scheme as 乔碧萝.RoundStarted: player count plus
                            // minute, second and millisecond.
                            Player player = list2[new Random(list2.Count + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond).Next(0, list2.Count)];
                            // The player is skipped when their team value is SCP or ordered before
                            // it. In that case no captain is made this round, because there is no
                            // second pick.
                            bool flag5 = player.Role.Team > Team.SCP;
                            if (flag5)
                            {
                                this.CreateGuard(player);
                            }
                        }
                    }
                }
            }
        }
    }
}
