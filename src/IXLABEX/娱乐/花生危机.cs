/*
 * Runs a scripted SCP-versus-MTF mode on a background thread, started by an admin command. Setting
 * Running to true hooks the warhead Stopping event and spawns MainZBVS, which starts a locked
 * round, arms the warhead, turns D-class and scientists into SCP-173 on each five-second tick and
 * forces detonation after the timer below. A second loop then checks every ten seconds until the
 * SCP or MTF team is empty or ten round minutes pass. Manage maps integer orders to round, warhead
 * and role-swap actions, and the finally block unhooks the event and releases the lock.
 */
using CommandSystem;
using Exiled.API.Features;
using Exiled.Events.EventArgs;
using MEC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using IXLABEX;

namespace IXLABEX.娱乐
{

    public class 花生危机
    {
        public static 花生危机 Instance = new 花生危机();

        bool IsZBVS = false;

        /// <summary>
        /// The Stopping handler is registered before the thread starts, so every attempt to stop
        /// the warhead is refused for the whole match; MainZBVS's finally removes it.
        /// </summary>
        public bool Running
        {
            get
            {
                return IsZBVS;
            }
            set
            {
                if (IsZBVS == value) return;
                IsZBVS = value;
                if (IsZBVS)
                {
                    Register(UserRecord.ELVALINPlugin.Config);
                    Thread thread = new Thread(MainZBVS);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }

        //本轮对战
        private void MainZBVS()
        {
            Manage(6, "三秒后开始本次比赛", 3);
            Map.Broadcast(3, "比赛开始 - 90秒后散布剧毒");
            Thread.Sleep(4000);
            Map.Broadcast(3, "选手 <i><b>SCP-049</b></i>(圣骑士) 对战 SCP-528(花生骑士)");
            Manage(5, null, 3);
            Thread.Sleep(1000);

            try
            {
                Manage(1, null, 3);

                Map.Broadcast(3, "<i><b>散布剧毒</b></i>(90秒倒计时)");
                Thread.Sleep(30000);
                Manage(4, null, 3);
                Map.Broadcast(3, "<i><b>散布剧毒</b></i>(60秒倒计时)");
                // Counts seconds since the warhead was started; it passes 120 at 125, the 25th
                // pass, after which every pass forces detonation until IsDetonated ends the loop.
                int time = 0;


                while (Round.IsStarted)
                {

                    Thread.Sleep(5000);

                    time += 5;

                    var players = PlayerManager.players;
                    for (int i = players.Count - 1; i >= 0; i--)
                    {
                        Exiled.API.Features.Player player = Player.Get(players[i]);

                        // Anyone holding either role at the tick is turned into SCP-173.
                        if (player.Role == RoleType.ClassD || player.Role == RoleType.Scientist)
                            player.SetRole(RoleType.Scp173);

                        // The hint lasts four seconds, so it roughly covers the five-second gap
                        // before the next tick.
                        player.ShowHint($"...乱入...\n...{Math.Round(Warhead.DetonationTimer)}...", 4);
                    }


                    if (Warhead.IsDetonated) { Thread.Sleep(1000); break; }

                    if (time > (60 * 2)) Manage(9, null, 3);
                }
                Map.Broadcast(3, "游戏开始,检查胜利条件");
                Thread.Sleep(1000);
                Manage(2, null, 3);
                Map.Broadcast(3, "<i><b>检查胜利条件</b></i>");
                Thread.Sleep(5000);


                // Polls every ten seconds; ends the round as soon as either the SCP or the MTF
                // count is zero, and stops polling without ending the round once ten minutes of
                // round time pass.
                while (Round.IsStarted && Round.ElapsedTime.TotalMinutes < 10)
                {
                    int n = 0;
                    int p = 0;

                    var players = PlayerManager.players;
                    for (int i = players.Count - 1; i >= 0; i--)
                    {
                        Exiled.API.Features.Player player = Player.Get(players[i]);
                        if (player.Role.Team == Team.SCP) n++;
                        if (player.Role.Team == Team.MTF) p++;
                    }

                    if (p == 0 || n == 0)
                    {
                        Map.Broadcast(3, "<i><b>游戏结束</b></i>");
                        Round.EndRound();
                        break;
                    }

                    Thread.Sleep(10000);
                }
            }
            catch (System.Exception e)
            {
                Manage(6, e.Message, 3);
            }
            finally
            {
                // Clears the field directly so a later Running = true can start again and
                // re-register the handler; UnRegister pairs with the Register call in the setter.
                IsZBVS = false;
                UnRegister();
                Manage(6, "游戏结束", 3);
                Manage(3, null, 3);
            }
        }

        /// <summary>
        /// After one second the scheduled action broadcasts and moves every player holding role go
        /// to role run; Manage kills the coroutine five seconds after starting it.
        /// </summary>
        IEnumerator<float> Next(RoleType go, RoleType run)
        {
            Timing.CallDelayed(1, () =>
            {
                Map.Broadcast(3, $"1.{go}么？快进我的异常收容物！\n2.没想到吧，我摆了！{run}！快逃céce！");

                foreach (var p1 in PlayerManager.players)
                {
                    Exiled.API.Features.Player player = Player.Get(p1);

                    if (player.Role == go)
                        player.SetRole(run);
                }
            });
            yield return Timing.WaitForSeconds(1);
        }

        /// <summary>
        /// Cancels every warhead stop attempt while registered and tells the player why.
        /// </summary>
        public void Stopping(StoppingEventArgs ev)
        {
            ev.Player.ShowHint("因为SCP-049居心叵测，不听圣骑士指令\n导致无人能够激活核弹...", 3);
            ev.IsAllowed = false;
        }

        public void Register(ELVALIN_Config Config)
        {
            Exiled.Events.Handlers.Warhead.Stopping += Stopping;
        }
        public void UnRegister()
        {
            Exiled.Events.Handlers.Warhead.Stopping -= Stopping;
        }

        /// <summary>
        /// 管理器
        /// </summary>
        /// <param name="order">指令</param>
        /// <param name="extend">额外信息</param>
        /// <param name="time">广播带的时间（秒）</param>
        private void Manage(int order, string extend, ushort time)
        {
            try
            {
                // Orders: 1 moves SCP-173 players to None, 2 moves NTF sergeants to spectator if
                // the round is running, 3 releases a held lock, 4 starts the warhead, 5 starts and
                // locks the round, 6 unlocks and broadcasts extend, 8 ends the round, 9 detonates;
                // others do nothing, and exceptions are only logged.
                switch (order)
                {
                    case 1:
                        CoroutineHandle a = Timing.RunCoroutine(Next(RoleType.Scp173, RoleType.None));
                        Timing.CallDelayed(5, () => { Timing.KillCoroutines(a); });
                        break;
                    case 2:
                        if (Round.IsStarted)
                        {
                            CoroutineHandle b = Timing.RunCoroutine(Next(RoleType.NtfSergeant, RoleType.Spectator));
                            Timing.CallDelayed(5, () => { Timing.KillCoroutines(b); });
                        }
                        break;
                    //关门
                    case 3:

                        if (Round.IsStarted && Exiled.API.Features.Round.IsLocked)
                        {
                            Round.IsLocked = false;
                            Round.IsLobbyLocked = false;
                        }

                        break;
                    case 4: Warhead.Start(); break;
                    //开始回合-关门
                    case 5:
                        if (!Round.IsStarted)
                            Round.Start();
                        //锁住门
                        Round.IsLocked = true;
                        Round.IsLobbyLocked = true;
                        Map.Broadcast(3, extend);
                        break;
                    //解锁
                    case 6:
                        Round.IsLocked = false;
                        Round.IsLobbyLocked = false;
                        Map.Broadcast(3, extend);
                        break;
                    //关闭回合
                    case 8: Round.EndRound(); break;
                    case 9: Warhead.Detonate(); break;
                    default: break;

                }
            }
            catch (System.Exception e)
            {
                Exiled.API.Features.Log.Info(e.Message);
            }

        }

    }

    [CommandHandler(typeof(ClientCommandHandler))]
    public class 花生危机命令 : 娱乐命令
    {
        public override string Command => "花生危机";

        public override string Description => "开始一轮花生危机";

        protected override void Start() => 花生危机.Instance.Running = true;
    }
}
