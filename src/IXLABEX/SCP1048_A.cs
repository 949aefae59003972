/*
 * At round start, one random Class-D player becomes SCP-1048-A. Any earlier custom role is
 * dropped, the role is recorded in SCP_Role, and the player gets a pink rank, a hint and half
 * scale. When that player dies, the scale and rank are reset. Register and UnRegister attach and
 * detach both handlers on the shared Instance.
 */
using System.Collections.Generic;
using System.Linq;
using Exiled.API.Features;
using Exiled.Events.EventArgs;

namespace IXLABEX
{
    public class SCP1048_A
    {
        public static SCP1048_A Instance = new SCP1048_A();

        /// <summary>
        /// 回合开始：随机一个DBOY成为SCP-1048-A，并缩小
        /// </summary>
        private void RoundStarted()
        {
            List<Player> list = Player.List.Where(x => x.Role == RoleType.ClassD).ToList();
            bool flag = list.Count > 0;
            if (flag)
            {
                Player player = RandomElement.RandomItem(list);
                // Clearing first leaves the player with this role as their only SCP_Role entry.
                SCP_Role.DelRoleByPlayer(player.UserId);
                SCP_Role.AddRole(player.UserId, SCP_Role.RoleName.SCP1048, "SCP-1048-A", true);
                乔碧萝.Instance.SetRank("SCP-1048-A", "pink", player);
                Common.SendHintSCP("SCP-1048-A", player, "<color=#FF96DE>你是SCP-1048-A</color>", 6);
                Functions.SetPlayerScale(player, 0.5f);
            }
        }

        private void OnPlayerDied(DiedEventArgs ev)
        {
            // This handler is attached in Register before SCP_Role re-attaches its own Died
            // handler, so it runs first and the role still counts here.
            bool flag = SCP_Role.IsRole(ev.Target.UserId, SCP_Role.RoleName.SCP1048);
            if (flag)
            {
                Functions.SetPlayerScale(ev.Target, 1f);
                乔碧萝.Instance.SetRank(string.Empty, string.Empty, ev.Target);
            }
        }

        public void Register()
        {
            Exiled.Events.Handlers.Server.RoundStarted += this.RoundStarted;
            Exiled.Events.Handlers.Player.Died += this.OnPlayerDied;
        }

        public void UnRegister()
        {
            Exiled.Events.Handlers.Server.RoundStarted -= this.RoundStarted;
            Exiled.Events.Handlers.Player.Died -= this.OnPlayerDied;
        }
    }
}
