/*
 * Runs an optional round mode that tags each player with a side string under the session key
 * "谁是凶手" and keeps them in one of three lists. When Running is set and at least five players are
 * present, RoundStarted locks the round, turns friendly fire on and clears the lists. About two
 * seconds later, AssignRoles sorts players by their starting team, then starts WaitForWinner and
 * the Spawning handler. Hurting cancels damage inside a side and between tagged and untagged
 * players, while Dying and Escaping drop tags. RoundEnded restores friendly fire, clears tags and
 * detaches Spawning, and WaitForWinner also calls it once a side is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Exiled.API.Features;
using Exiled.Events.EventArgs;
using MEC;

namespace IXLABEX
{
    public class 谁是凶手
    {
        /// <summary>
        /// Single shared object. OnPlayerDying edits this object's lists, while the other handlers
        /// use whichever object Register was called on.
        /// </summary>
        public static 谁是凶手 Instance = new 谁是凶手();
        /// <summary>
        /// Gate for every handler. RoundEnded clears it, so once set it covers a single round.
        /// </summary>
        public bool Running = false;
        /// <summary>
        /// Read when the object is constructed and written back by RoundEnded, so the server's
        /// friendly fire setting returns to this value after RoundStarted forces it on.
        /// </summary>
        private bool isFriendlyFire = Exiled.API.Features.Server.FriendlyFire;
        /// <summary>
        /// Filled by AssignRoles. WaitForWinner ends the mode when 守卫 or 无间道 becomes empty, and
        /// OnPlayerDying removes dead players from the list matching their tag.
        /// </summary>
        private List<Player> 守卫 = new List<Player>();
        private List<Player> 无间道 = new List<Player>();
        private List<Player> 保护者 = new List<Player>();
        /// <summary>
        /// Copied from config in Register and checked again in UnRegister, so handlers are removed
        /// only if they were added.
        /// </summary>
        private bool enable { get; set; } = false;
        /// <summary>
        /// Increases once per spawn in OnPlayerSpawning and is not reset by RoundEnded.
        /// </summary>
        private int Number = 0;
        /// <summary>
        /// Polls once per second while the round is started. If the round stops before any side is
        /// empty, the loop also exits and the same delayed steps still run.
        /// </summary>
        private IEnumerator<float> WaitForWinner()
        {
            bool noWinner = true;
            while (Round.IsStarted)
            {
                // The 守卫 check comes first, so if both lists are empty only the first message is
                // broadcast.
                if (守卫.Count <= 0)
                {
                    Map.Broadcast(5, "ClassD阵营全部死亡：守卫失败.");
                    noWinner = false;
                }
                else if (无间道.Count <= 0)
                {
                    Map.Broadcast(5, "Scp173阵营全部死亡：ClassD失败.");
                    noWinner = false;
                }
                // The break comes after the wait, so the announcement is followed by one more
                // second and then the three-second delay, about four seconds in total.
                yield return Timing.WaitForSeconds(1f);
                if (!noWinner)
                    break;
            }
            Timing.CallDelayed(3, () =>
            {
                List<Player> winners = new List<Player>();
                // Only players still online and still in one of the two lists are named. For
                // example, with 守卫 empty, the remaining 无间道 players are joined with " , ".
                foreach (Player p in Player.List)
                    if (无间道.Contains(p) || 守卫.Contains(p))
                        winners.Add(p);
                Map.Broadcast(5, $"{string.Join(" , ", winners.Select(x => x.Nickname))}胜利 :*_*:恭喜胜利玩家赢得金钱.");
                Round.IsLocked = false;
                // Passing null skips RoundEnded's own end broadcast but still restores friendly
                // fire, clears tags and detaches Spawning.
                RoundEnded(null);
                Timing.CallDelayed(8, () =>
                {
                    // Iterating a copy keeps the loop valid even if ELVALIN_List changes during
                    // the calls.
                    foreach (ELVALIN entry in new List<ELVALIN>(ELVALIN.YZHplugin.ELVALIN_List))
                        ELVALIN_Commands.测试(entry, out _);
                });
            });
        }
        /// <summary>
        /// Spawning is not attached here. AssignRoles attaches it once sides exist.
        /// </summary>
        public void Register(ELVALIN_Config Config)
        {
            enable = Config.娱乐_谁是凶手;
            if (enable)
            {
                Exiled.Events.Handlers.Server.RoundStarted += RoundStarted;
                Exiled.Events.Handlers.Server.RoundEnded += RoundEnded;
                Exiled.Events.Handlers.Player.Dying += OnPlayerDying;
                Exiled.Events.Handlers.Player.Hurting += OnPlayerHurting;
                Exiled.Events.Handlers.Player.DryfiringWeapon += OnPlayerDryFiringWeapon;
                Exiled.Events.Handlers.Player.ReloadingWeapon += ReloadingWeapon;
                Exiled.Events.Handlers.Player.Escaping += PlayerEscaping;
            }
        }
        public void UnRegister()
        {
            if (enable)
            {
                Exiled.Events.Handlers.Server.RoundStarted -= RoundStarted;
                Exiled.Events.Handlers.Server.RoundEnded -= RoundEnded;
                Exiled.Events.Handlers.Player.Dying -= OnPlayerDying;
                Exiled.Events.Handlers.Player.Hurting -= OnPlayerHurting;
                Exiled.Events.Handlers.Player.DryfiringWeapon -= OnPlayerDryFiringWeapon;
                Exiled.Events.Handlers.Player.ReloadingWeapon -= ReloadingWeapon;
                Exiled.Events.Handlers.Player.Escaping -= PlayerEscaping;
            }
        }
        /// <summary>
        /// Schedules AssignRoles two seconds out as a separate delayed call, then waits one second
        /// and finishes.
        /// </summary>
        private IEnumerator<float> DoAssignRoles()
        {
            Timing.CallDelayed(2, () => AssignRoles());
            yield return Timing.WaitForSeconds(1);
        }
        private void RoundStarted()
        {
            // With four players, for example, the mode is skipped entirely: the round stays
            // unlocked and friendly fire is unchanged.
            if (!Running || Player.List.Count() < 5) return;
            // Keeps the round from ending by itself. WaitForWinner unlocks it once a side is
            // empty.
            Round.IsLocked = true;
            Server.FriendlyFire = true;
            Map.Broadcast(3, "[谁是凶手] : 正在随机角色请等待.");
            // Lists are emptied here rather than in RoundEnded, so the previous round's entries
            // remain until the next start.
            保护者.Clear();
            无间道.Clear();
            守卫.Clear();
            var assignCoroutine = Timing.RunCoroutine(DoAssignRoles());
            Timing.CallDelayed(5, () => Timing.KillCoroutines(assignCoroutine));
        }
        /// <summary>
        /// Shared cleanup, reached from the server event and from WaitForWinner with null. Setting
        /// Running to false makes every other handler return early.
        /// </summary>
        private void RoundEnded(RoundEndedEventArgs ev)
        {
            if (!Running)
                return;
            // Removing a delegate that was never added does nothing on a C# event, so this works
            // even if AssignRoles never ran.
            Exiled.Events.Handlers.Player.Spawning -= OnPlayerSpawning;
            Running = false;
            Server.FriendlyFire = isFriendlyFire;
            if (ev != null)
                Map.Broadcast(3, "[谁是凶手] : Classd阵营胜利.");
            // Only tags of online players are removed. The three lists are left as they are.
            foreach (Player p in Player.List)
                if (p.SessionVariables.ContainsKey("谁是凶手"))
                    p.SessionVariables.Remove("谁是凶手");
        }
        /// <summary>
        /// A hit from a tagged player on an untagged one, or the reverse, is cancelled with zero
        /// damage. Two tagged players with the same string also deal nothing, and 守卫 against 无间道
        /// hits normally. Untagged against untagged is left to the game.
        /// </summary>
        private void OnPlayerHurting(HurtingEventArgs ev)
        {
            if (!Running)
                return;
            // Events without an attacker or target, or involving the host player, pass through
            // unchanged.
            if (ev.Attacker == null || ev.Attacker.IsHost || ev.Target == null || ev.Target.IsHost)
                return;
            Player attacker = ev.Attacker;
            Player target = ev.Target;
            if (!attacker.SessionVariables.ContainsKey("谁是凶手") && !target.SessionVariables.ContainsKey("谁是凶手"))
                return;
            if (!attacker.SessionVariables.ContainsKey("谁是凶手") || !target.SessionVariables.ContainsKey("谁是凶手"))
            {
                ev.Amount = 0;
                ev.IsAllowed = false;
            }
            else
            {
                string attackerSide = attacker.SessionVariables["谁是凶手"].ToString();
                string targetSide = target.SessionVariables["谁是凶手"].ToString();
                if (attackerSide == targetSide)
                {
                    ev.Amount = 0;
                    ev.IsAllowed = false;
                }
            }
        }
        /// <summary>
        /// Removing the player from their list here is what lets WaitForWinner see a side empty
        /// out. The tag is then dropped and, if a UserRecord exists, the level-prefixed display
        /// name is restored. The empty catch stops any exception from leaving the handler.
        /// </summary>
        private void OnPlayerDying(DyingEventArgs ev)
        {
            if (!Running)
                return;
            try
            {
                if (ev.Target != null && !ev.Target.IsHost)
                {
                    Player player = ev.Target;
                    if (player.SessionVariables.ContainsKey("谁是凶手"))
                    {
                        // Only the three strings set by AssignRoles match. Any other value leaves
                        // the lists alone but still loses its tag.
                        switch (player.SessionVariables["谁是凶手"].ToString())
                        {
                            case "守卫":
                                谁是凶手.Instance.守卫.Remove(player);
                                break;
                            case "无间道":
                                谁是凶手.Instance.无间道.Remove(player);
                                break;
                            case "保护者":
                                谁是凶手.Instance.保护者.Remove(player);
                                break;
                        }
                        player.SessionVariables.Remove("谁是凶手");
                        UserRecord user = UserRecord.UserRecordList.Find((r) => r.UserID == player.UserId);
                        if (user != null)
                            player.DisplayNickname = $"[Lv.{user.Level}]{player.Nickname}";
                    }

                }
            }
            catch { }
        }
        /// <summary>
        /// 守卫 and 保护者 players are topped up to 30 rounds when dry-firing, so 0 becomes 30. Values
        /// of 30 or more are left alone.
        /// </summary>
        private void OnPlayerDryFiringWeapon(DryfiringWeaponEventArgs ev)
        {
            if (!Running)
                return;
            Player player = ev.Player;
            if (player.SessionVariables.ContainsKey("谁是凶手"))
            {
                string shenfen = player.SessionVariables["谁是凶手"].ToString();
                if (shenfen == "守卫" || shenfen == "保护者")
                {
                    if (ev.Firearm.Ammo < 30) ev.Firearm.Ammo = 30;
                }
            }
        }
        /// <summary>
        /// Same top-up as dry-firing, applied when a reload starts.
        /// </summary>
        public void ReloadingWeapon(ReloadingWeaponEventArgs ev)
        {
            if (!Running)
                return;
            Player player = ev.Player;
            if (player.SessionVariables.ContainsKey("谁是凶手"))
            {
                string shenfen = player.SessionVariables["谁是凶手"].ToString();
                if (shenfen == "守卫" || shenfen == "保护者")
                {
                    if (ev.Firearm.Ammo < 30) ev.Firearm.Ammo = 30;
                }
            }
        }
        /// <summary>
        /// A 守卫 player cannot escape. Any other tagged player escapes, loses the tag and gets the
        /// level-prefixed name back, but stays in their list.
        /// </summary>
        public void PlayerEscaping(EscapingEventArgs ev)
        {
            if (!Running)
                return;
            Player player = ev.Player;
            if (player.SessionVariables.ContainsKey("谁是凶手"))
            {
                string shenfen = player.SessionVariables["谁是凶手"].ToString();
                if (shenfen == "守卫")
                {
                    player.Broadcast(5, "队友逃跑无效！");
                    ev.IsAllowed = false;
                }
                else
                {
                    player.SessionVariables.Remove("谁是凶手");
                    UserRecord user = UserRecord.UserRecordList.Find((r) => r.UserID == player.UserId);
                    if (user != null)
                        player.DisplayNickname = $"[Lv.{user.Level}]{player.Nickname}";
                }
            }
        }
        /// <summary>
        /// Attached by AssignRoles and detached by RoundEnded, so it fires only for spawns after
        /// sides were handed out. Each such spawn gets a broadcast and raises Number, and CHI or
        /// MTF spawns also get a numbered display name.
        /// </summary>
        private void OnPlayerSpawning(SpawningEventArgs ev)
        {
            if (!Running)
                return;
            Number++;
            ev.Player.Broadcast(5, "[谁是凶手] : Scp173阵营胜利");
            if (ev.Player.Role.Team == Team.CHI)
                ev.Player.DisplayNickname = $"SCP : {Number}";
            else if (ev.Player.Role.Team == Team.MTF)
                ev.Player.DisplayNickname = $"SCP : {Number}";

        }
        /// <summary>
        /// SCP players become ClassD with a GunAK and tag 守卫, and MTF players keep their role with
        /// tag 保护者. RSC players become ClassD with tag 无间道, and CDP players keep their role with
        /// tag 无间道. Players on any other team stay untagged.
        /// </summary>
        private void AssignRoles()
        {
            // Shared by the SCP, RSC and CDP cases. For example, the order SCP, CDP, RSC gives
            // display-name numbers 1, 2, 3.
            int XH = 0;
            foreach (Player p in Player.List)
            {
                // A leftover tag is removed first because Add on an existing dictionary key
                // throws.
                if (p.SessionVariables.ContainsKey("谁是凶手"))
                    p.SessionVariables.Remove("谁是凶手");
                switch (p.Role.Team)
                {
                    case Team.SCP:
                        p.Broadcast(5, "<color=green>你的阵营为守卫 杀死凶手或坚持3分钟获胜.</color>");
                        p.SetRole(RoleType.ClassD);
                        p.SessionVariables.Add("谁是凶手", "守卫");
                        p.AddItem(ItemType.GunAK);
                        守卫.Add(p);
                        XH++;
                        p.DisplayNickname = $"无间道{XH}";
                        break;
                    case Team.MTF:
                        p.Broadcast(5, "<color=BLUE>你的阵营为保护者 杀死所有守卫.</color>");
                        p.SessionVariables.Add("谁是凶手", "保护者");
                        保护者.Add(p);
                        // Numbered by list size after adding, so the first 保护者 is 1, independent
                        // of XH.
                        p.DisplayNickname = $"保护者{保护者.Count}";
                        break;
                    case Team.RSC:
                        p.Broadcast(5, "<color=#ff0000>你的阵营为scp 杀死全部守卫.</color>");
                        p.SessionVariables.Add("谁是凶手", "无间道");
                        p.SetRole(RoleType.ClassD);
                        无间道.Add(p);
                        XH++;
                        p.DisplayNickname = $"无间道{XH}";
                        break;
                    case Team.CDP:
                        p.Broadcast(5, "<color=#ff0000>你的阵营为scp 杀死全部守卫.</color>");
                        p.SessionVariables.Add("谁是凶手", "无间道");
                        无间道.Add(p);
                        XH++;
                        p.DisplayNickname = $"无间道{XH}";
                        break;
                }
            }      
            // Started only after every player is sorted, so the first poll sees filled lists. If
            // no SCP existed at start, 守卫 is empty and the end path runs on the first tick.
            Timing.RunCoroutine(WaitForWinner());
            Exiled.Events.Handlers.Player.Spawning += OnPlayerSpawning;
        }
    }
}
