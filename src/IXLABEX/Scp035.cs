/*
 * Makes one random non-SCP player SCP-035 at round start, but only when at least limit players are
 * on the server. The player's earlier custom role is cleared, SCP-035 is recorded in SCP_Role, and
 * the player gets a red rank and a hint. When an SCP-035 dies, the rank is cleared. Register takes
 * the switch and limit from the config and attaches the handlers only when enabled.
 */
using System.Collections.Generic;
using System.Linq;
using Exiled.API.Features;
using Exiled.Events.EventArgs;

namespace IXLABEX
{
    public class Scp035
    {
        private bool enable = true;
        public static Scp035 Instance = new Scp035();
        private int limit = 10;

        /// <summary>
        /// 回合开始：人数够时随机一个非SCP玩家成为035
        /// </summary>
        private void RoundStarted()
        {
            List<Player> list = Player.List.Where(x => !x.IsScp).ToList();
            // The limit counts every player, SCPs included: with limit 10, ten players of whom
            // three are SCPs qualify, and one of the seven others is chosen.
            bool flag = Player.List.Count() >= this.limit && list.Count > 0;
            if (flag)
            {
                this.CreateScp035(RandomElement.RandomItem(list));
            }
        }

        /// <summary>
        /// Can also be called directly for any player; it always returns true.
        /// </summary>
        public bool CreateScp035(Player player)
        {
            SCP_Role.DelRoleByPlayer(player.UserId);
            SCP_Role.AddRole(player.UserId, SCP_Role.RoleName.SCP035, "SCP-035", true);
            乔碧萝.Instance.SetRank("SCP-035", "red", player);
            Common.SendHintSCP("SCP-035", player, "<color=red>你是SCP-035</color>", 6);
            return true;
        }

        private void OnPlayerDied(DiedEventArgs ev)
        {
            bool flag = SCP_Role.IsRole(ev.Target.UserId, SCP_Role.RoleName.SCP035);
            if (flag)
            {
                乔碧萝.Instance.SetRank(string.Empty, string.Empty, ev.Target);
            }
        }

        public void Register(ELVALIN_Config Config)
        {
            this.enable = Config.IsScp035;
            this.limit = Config.Scp035Limit;
            bool flag = this.enable;
            if (flag)
            {
                Exiled.Events.Handlers.Server.RoundStarted += this.RoundStarted;
                Exiled.Events.Handlers.Player.Died += this.OnPlayerDied;
            }
        }

        public void UnRegister()
        {
            // Uses the enable value from the last Register, so handlers attached then are the ones
            // removed.
            bool flag = this.enable;
            if (flag)
            {
                Exiled.Events.Handlers.Server.RoundStarted -= this.RoundStarted;
                Exiled.Events.Handlers.Player.Died -= this.OnPlayerDied;
            }
        }
    }
}
