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
        public static 谁是凶手 _谁是凶手 = new 谁是凶手();
        public bool Runing = false;
        private bool isFriendlyFire = Exiled.API.Features.Server.FriendlyFire;
        private List<Player> ZB = new List<Player>();
        private List<Player> QJZW = new List<Player>();
        private List<Player> GBZ = new List<Player>();
        private bool qcxz { get; set; } = false;
        private int Number = 0;
        private IEnumerator<float> MM()
        {
            bool su = true;
            while (Round.IsStarted)
            {
                if (ZB.Count <= 0)
                {
                    Map.Broadcast(5, "ClassD阵营全部死亡：守卫失败.");
                    su = false;
                }
                else if (QJZW.Count <= 0)
                {
                    Map.Broadcast(5, "Scp173阵营全部死亡：ClassD失败.");
                    su = false;
                }
                yield return Timing.WaitForSeconds(1f);
                if (!su)
                    break;
            }
            Timing.CallDelayed(3, () =>
            {
                List<Player> WSJ = new List<Player>();
                foreach (Player p in Player.List)
                    if (QJZW.Contains(p) || ZB.Contains(p))
                        WSJ.Add(p);
                Map.Broadcast(5, $"{string.Join(" , ", WSJ.Select(x => x.Nickname))}胜利 :*_*:恭喜胜利玩家赢得金钱.");
                Round.IsLocked = false;
                RoundEnded(null);
                Timing.CallDelayed(8, () =>
                {
                    foreach (ELVALIN a in new List<ELVALIN>(ELVALIN.YZHplugin.ELVALIN_List))
                        ELVALIN_Commands.测试(a, out string xiaoshi);
                });
            });
        }
        public void Register(ELVALIN_Config Config)
        {
            qcxz = Config.娱乐_谁是凶手;
            if (qcxz)
            {
                Exiled.Events.Handlers.Server.RoundStarted += Qk;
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
            if (qcxz)
            {
                Exiled.Events.Handlers.Server.RoundStarted -= Qk;
                Exiled.Events.Handlers.Server.RoundEnded -= RoundEnded;
                Exiled.Events.Handlers.Player.Dying -= OnPlayerDying;
                Exiled.Events.Handlers.Player.Hurting -= OnPlayerHurting;
                Exiled.Events.Handlers.Player.DryfiringWeapon -= OnPlayerDryFiringWeapon;
                Exiled.Events.Handlers.Player.ReloadingWeapon -= ReloadingWeapon;
                Exiled.Events.Handlers.Player.Escaping -= PlayerEscaping;
            }
        }
        private IEnumerator<float> TheCode()
        {
            Timing.CallDelayed(2, () => LB());
            yield return Timing.WaitForSeconds(1);
        }
        private void Qk()
        {
            if (!Runing || Player.List.Count() < 5) return;
            Round.IsLocked = true;
            Server.FriendlyFire = true;
            Map.Broadcast(3, $"[谁是凶手] : 正在随机角色请等待.");
            GBZ.Clear();
            QJZW.Clear();
            ZB.Clear();
            var MoveCoroutine = Timing.RunCoroutine(TheCode());
            Timing.CallDelayed(5, () => Timing.KillCoroutines(MoveCoroutine));
        }
        private void RoundEnded(RoundEndedEventArgs b)
        {
            if (!Runing)
                return;
            Exiled.Events.Handlers.Player.Spawning -= OnPlayerSpawning;
            Runing = false;
            Server.FriendlyFire = isFriendlyFire;
            if (b != null)
                Map.Broadcast(3, $"[谁是凶手] : Classd阵营胜利.");
            foreach (Player p in Player.List)
                if (p.SessionVariables.ContainsKey("谁是凶手"))
                    p.SessionVariables.Remove("谁是凶手");
        }
        private void OnPlayerHurting(HurtingEventArgs ev)
        {
            if (!Runing)
                return;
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
                string shaoshi = attacker.SessionVariables["谁是凶手"].ToString();
                string shashou = target.SessionVariables["谁是凶手"].ToString();
                if (shaoshi == shashou)
                {
                    ev.Amount = 0;
                    ev.IsAllowed = false;
                }
            }
        }
        private void OnPlayerDying(DyingEventArgs b)
        {
            if (!Runing)
                return;
            try
            {
                if (b.Target != null && !b.Target.IsHost)
                {
                    Player my = b.Target;
                    if (my.SessionVariables.ContainsKey("谁是凶手"))
                    {
                        switch (my.SessionVariables["谁是凶手"].ToString())
                        {
                            case "守卫":
                                谁是凶手._谁是凶手.ZB.Remove(my);
                                break;
                            case "无间道":
                                谁是凶手._谁是凶手.QJZW.Remove(my);
                                break;
                            case "保护者":
                                谁是凶手._谁是凶手.GBZ.Remove(my);
                                break;
                        }
                        my.SessionVariables.Remove("谁是凶手");
                        UserRecord user = UserRecord.UserRecordList.Find((_1) => _1.UserID == my.UserId);
                        if (user != null)
                            my.DisplayNickname = $"[Lv.{user.Level}]{my.Nickname}";
                    }

                }
            }
            catch { }
        }
        private void OnPlayerDryFiringWeapon(DryfiringWeaponEventArgs b)
        {
            if (!Runing)
                return;
            Player my = b.Player;
            if (my.SessionVariables.ContainsKey("谁是凶手"))
            {
                string shenfen = my.SessionVariables["谁是凶手"].ToString();
                if (shenfen == "守卫" || shenfen == "保护者")
                {
                    if (b.Firearm.Ammo < 30) b.Firearm.Ammo = 30;
                }
            }
        }
        public void ReloadingWeapon(ReloadingWeaponEventArgs ev)
        {
            if (!Runing)
                return;
            Player my = ev.Player;
            if (my.SessionVariables.ContainsKey("谁是凶手"))
            {
                string shenfen = my.SessionVariables["谁是凶手"].ToString();
                if (shenfen == "守卫" || shenfen == "保护者")
                {
                    if (ev.Firearm.Ammo < 30) ev.Firearm.Ammo = 30;
                }
            }
        }
        public void PlayerEscaping(EscapingEventArgs ev)
        {
            if (!Runing)
                return;
            Player my = ev.Player;
            if (my.SessionVariables.ContainsKey("谁是凶手"))
            {
                string shenfen = my.SessionVariables["谁是凶手"].ToString();
                if (shenfen == "守卫")
                {
                    my.Broadcast(5, "队友逃跑无效！");
                    ev.IsAllowed = false;
                }
                else
                {
                    my.SessionVariables.Remove("谁是凶手");
                    UserRecord user = UserRecord.UserRecordList.Find((_1) => _1.UserID == my.UserId);
                    if (user != null)
                        my.DisplayNickname = $"[Lv.{user.Level}]{my.Nickname}";
                }
            }
        }
        private void OnPlayerSpawning(SpawningEventArgs b)
        {
            if (!Runing)
                return;
            Number++;
            b.Player.Broadcast(5, $"[谁是凶手] : Scp173阵营胜利");
            if (b.Player.Role.Team == Team.CHI)
                b.Player.DisplayNickname = $"SCP : {Number}";
            else if (b.Player.Role.Team == Team.MTF)
                b.Player.DisplayNickname = $"SCP : {Number}";

        }
        private void LB()
        {
            int XH = 0;
            foreach (Player p in Player.List)
            {
                if (p.SessionVariables.ContainsKey("谁是凶手"))
                    p.SessionVariables.Remove("谁是凶手");
                switch (p.Role.Team)
                {
                    case Team.SCP:
                        p.Broadcast(5, "<color=green>你的阵营为守卫 杀死凶手或坚持3分钟获胜.</color>");
                        p.SetRole(RoleType.ClassD);
                        p.SessionVariables.Add("谁是凶手", "守卫");
                        p.AddItem(ItemType.GunAK);
                        ZB.Add(p);
                        XH++;
                        p.DisplayNickname = $"无间道{XH.ToString()}";
                        break;
                    case Team.MTF:
                        p.Broadcast(5, "<color=BLUE>你的阵营为保护者 杀死所有守卫.</color>");
                        p.SessionVariables.Add("谁是凶手", "保护者");
                        GBZ.Add(p);
                        p.DisplayNickname = $"保护者{GBZ.Count.ToString()}";
                        break;
                    case Team.RSC:
                        p.Broadcast(5, "<color=#ff0000>你的阵营为scp 杀死全部守卫.</color>");
                        p.SessionVariables.Add("谁是凶手", "无间道");
                        p.SetRole(RoleType.ClassD);
                        QJZW.Add(p);
                        XH++;
                        p.DisplayNickname = $"无间道{XH.ToString()}";
                        break;
                    case Team.CDP:
                        p.Broadcast(5, "<color=#ff0000>你的阵营为scp 杀死全部守卫.</color>");
                        p.SessionVariables.Add("谁是凶手", "无间道");
                        QJZW.Add(p);
                        XH++;
                        p.DisplayNickname = $"无间道{XH.ToString()}";
                        break;
                }
            }      
            Timing.RunCoroutine(MM());
            Exiled.Events.Handlers.Player.Spawning += OnPlayerSpawning;
        }
    }
}
