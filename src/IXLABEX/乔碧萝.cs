/*
 * Runs a hidden per-round role. At round start, if more than ten players are online, one is picked
 * at random and announced through CASSIE. When that player would take lethal damage, the hit is
 * cancelled, they become SCP-939-89 and get a red rank. From then on, damage they deal is zeroed
 * unless it is one of the listed environmental types. A single static Instance holds all state.
 * Register hooks the Exiled events only when IsQBL is on, and End resets every field and kills
 * tracked coroutines when the round ends. RideQbl and the target fields pin another player to the
 * source player's position; that target's death releases it, and warhead detonation kills it.
 */
using Exiled.API.Enums;
using Exiled.API.Features;
using Exiled.Events.EventArgs;
using MEC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IXLABEX
{
    public class 乔碧萝
    {

        /// <summary>
        /// Copied from the config in Register; UnRegister checks the same value, so it removes
        /// exactly the handlers that Register added.
        /// </summary>
        private bool enable;
        public static 乔碧萝 Instance = new 乔碧萝();
        /// <summary>
        /// QblPlayer is the chosen player before the transformation, and QblSourcePlayer is that
        /// same player afterwards. QblPlayerId keeps their Id for the damage rule after QblPlayer
        /// is cleared.
        /// </summary>
        public Player QblPlayer = null;
        public Player QblSourcePlayer = null;
        public int QblPlayerId;
        public string qblUserId;
        /// <summary>
        /// End kills every handle collected here and then empties the list, so handles do not carry
        /// over between rounds.
        /// </summary>
        public List<CoroutineHandle> Coroutines = new List<CoroutineHandle>();
        public bool hasQblTarget;
        public Player QblTarget = null;

        /// <summary>
        /// Every 0.02 s (about 50 times a second) this moves QblTarget onto QblSourcePlayer's
        /// position. The flag is read once per tick, so when OnPlayerDeath clears it, the loop
        /// exits on the next tick, waits one more second and finishes.
        /// </summary>
        public System.Collections.Generic.IEnumerator<float> RideQbl()
        {
            for (; ; )
            {
                bool hasTarget = this.hasQblTarget;
                if (hasTarget)
                {
                    this.QblTarget.ReferenceHub.playerMovementSync.OverridePosition(this.QblSourcePlayer.Position, new PlayerMovementSync.PlayerRotation?(), false);
                }
                else
                {
                    break;
                }
                yield return Timing.WaitForSeconds(0.02f);
            }
            yield return Timing.WaitForSeconds(1f);
        }
        /// <summary>
        /// Returns every field to its empty value. Killing the coroutines stops RideQbl even while
        /// hasQblTarget would still be true.
        /// </summary>
        public void End()
        {
            this.QblPlayerId = 0;
            this.QblPlayer = null;
            this.qblUserId = null;
            this.hasQblTarget = false;
            this.QblSourcePlayer = null;
            this.QblTarget = null;
            foreach (CoroutineHandle handle in this.Coroutines)
            {
                Timing.KillCoroutines(handle);
            }
            this.Coroutines.Clear();
        }
        public void OnRoundEnd(RoundEndedEventArgs ev)
        {
            this.End();
        }

        public void RoundStarted()
        {
            // Strictly greater than ten, so at least eleven players are needed; a round with
            // exactly ten gets no pick.
            bool flag = Player.List.Count() > 10;
            if (flag)
            {
                List<Player> list = Player.List.ToList();
                // The seed is the player count plus the current minute, second and millisecond.
                // For example, 12 players at 5:30.250 gives a seed of 12+5+30+250=297, and
                // Next(0,12) then yields an index from 0 to 11.
                Player player = list[new Random(list.Count + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond).Next(0, list.Count)];
                this.QblPlayer = player;
                this.qblUserId = player.UserId;
                // CASSIE plays the message ten seconds after the round starts rather than
                // immediately.
                Cassie.DelayedMessage(player.Nickname + "是乔碧萝,G键为乔碧萝充能 engaged.", 10f, false, true, false);
            }
        }

        public void OnPlayerDeath(DiedEventArgs ev)
        {
            // hasQblTarget is checked first, so QblTarget is not dereferenced when no target is
            // set.
            bool flag = this.hasQblTarget && this.QblTarget.Id == ev.Target.Id;
            if (flag)
            {
                this.hasQblTarget = false;
                this.QblTarget = null;
            }
        }
        public void SetRank(string text, string color, Player player)
        {
            // Writes the rank only when the player has no global badge, which stays visible. 保安队长
            // calls this with empty strings to clear a rank.
            bool flag = !player.GlobalBadge.HasValue;
            if (flag)
            {
                player.RankName = text;
                player.RankColor = color;
            }
        }

        public void OnPlayerHurt(HurtingEventArgs ev)
        {
            // Hits with a missing side, or with the host as target or attacker, are ignored
            // entirely.
            bool flag = ev.Target == null || ev.Attacker == null || ev.Target.IsHost || ev.Attacker.IsHost;
            if (!flag)
            {
                // Fires when the hit would bring health to zero or below: at 100 health a hit of
                // 100 qualifies and a hit of 99 does not. Clearing qblUserId below stops it from
                // firing again for this pick.
                bool flag2 = ev.Target.UserId == this.qblUserId && ev.Amount >= this.QblPlayer.Health;
                if (flag2)
                {
                    ev.Amount = 0f;
                    // The Id is saved before QblPlayer is nulled, because the damage rule below
                    // and every later hit depend on it.
                    this.QblPlayerId = this.QblPlayer.Id;
                    this.QblPlayer.SetRole(RoleType.Scp93989, SpawnReason.ForceClass, false);
                    this.QblSourcePlayer = ev.Target;
                    this.QblPlayer = null;
                    this.qblUserId = null;
                    this.SetRank("<color=red>阴间修女</color>", "red", ev.Target);
                    Map.Broadcast(10, "<size=30><color=red>" + ev.Target.Nickname + "成为了乔碧萝，从灰雾领域中来到人间</color></size>", global::Broadcast.BroadcastFlags.Normal, false);
                }
                DamageType type = ev.Handler.Type;
                // Damage is zeroed when the attacker is the transformed player, unless the type is
                // decontamination, falling, asphyxiation, warhead, pocket dimension, poison, Tesla
                // or explosion.
                bool flag3 = ev.Attacker.Id == this.QblPlayerId && type != DamageType.Decontamination && type != DamageType.Falldown && type != DamageType.Asphyxiation && type != DamageType.Warhead && type != DamageType.PocketDimension && type != DamageType.Poison && type != DamageType.Tesla && type != DamageType.Explosion && type != DamageType.Falldown;
                if (flag3)
                {
                    ev.Amount = 0f;
                }
            }
        }
        
        public void Detonated()
        {
            // Kills the pinned target, if one is held, when the warhead goes off.
            bool flag = this.hasQblTarget && this.QblTarget != null;
            if (flag)
            {
                this.QblTarget.Kill("核弹！");
            }
        }
        /// <summary>
        /// The enabled flag is set before the check, so a later UnRegister sees the same value that
        /// decided the subscriptions here.
        /// </summary>
        public void Register(ELVALIN_Config Config)
        {
            this.SetEnabled(Config.IsQBL);
            bool isEnabled = this.IsEnabled();
            if (isEnabled)
            {
                Exiled.Events.Handlers.Player.Died += this.OnPlayerDeath;
                Exiled.Events.Handlers.Server.RoundStarted += this.RoundStarted;
                Exiled.Events.Handlers.Server.RoundEnded += this.OnRoundEnd;
                Exiled.Events.Handlers.Player.Hurting += this.OnPlayerHurt;
                Exiled.Events.Handlers.Warhead.Detonated += this.Detonated;
            }
        }

        public void UnRegister()
        {
            bool isEnabled = this.IsEnabled();
            if (isEnabled)
            {
                Exiled.Events.Handlers.Player.Died -= this.OnPlayerDeath;
                Exiled.Events.Handlers.Server.RoundStarted -= this.RoundStarted;
                Exiled.Events.Handlers.Server.RoundEnded -= this.OnRoundEnd;
                Exiled.Events.Handlers.Player.Hurting -= this.OnPlayerHurt;
                Exiled.Events.Handlers.Warhead.Detonated -= this.Detonated;
            }
        }
        private bool IsEnabled()
        {
            return this.enable;
        }
        private void SetEnabled(bool 状态)
        {
            this.enable = 状态;
        }
    }
}
