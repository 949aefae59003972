/*
 * Runs a timed team deathmatch mode on a background thread, started by an admin through the csgo
 * command. Setting Running to true spawns MainCSGO, which unlocks and broadcasts, starts and locks
 * the round, then polls every five seconds until one fighting team is empty, the time limit passes
 * or the warhead detonates. Each step goes through Manage, which maps integer orders to lock,
 * broadcast and coroutine actions and logs exceptions instead of throwing. The finally block
 * clears the running flag and releases the round lock however the match ends.
 */
using CommandSystem;
using Exiled.API.Features;
using Exiled.API.Interfaces;
using MEC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace IXLABEX.娱乐
{

    public class CSGO
    {
        public static CSGO Instance = new CSGO();

        bool IsCSGO = false;

        /// <summary>
        /// Only a false-to-true change starts a thread; setting true again while running does
        /// nothing, and setting false only clears the flag, which MainCSGO's loop does not read.
        /// </summary>
        public bool Running
        {
            get
            {
                return IsCSGO;
            }
            set
            {
                if (IsCSGO == value) return;
                IsCSGO = value;
                if (IsCSGO)
                {
                    Thread thread = new Thread(MainCSGO);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }



        /// <summary>
        /// Coroutine whose only work is a broadcast scheduled one second out through
        /// Timing.CallDelayed; Manage order 7 kills it after five seconds.
        /// </summary>
        IEnumerator<float> Next()
        {
            Timing.CallDelayed(1, () =>
            {
                Map.Broadcast(3, "这是对你的考验，<b><i>只能有一个自然人获胜</i></b>，请保证你的物资桶不会被抢走");
            });
            yield return Timing.WaitForSeconds(1);
        }

        //死斗
        private void MainCSGO()
        {
            Manage(6, "游戏天启", 3);
            Map.Broadcast(3, "O-5-CSGO计划启动");
            Thread.Sleep(4000);
            Map.Broadcast(3, "<i><b>启动比赛进程</b></i>");
            Manage(5, null, 3);
            Thread.Sleep(1000);

            try
            {
                Manage(7, null, 3);


                Map.Broadcast(3, "比赛即将开始<b><i>CSGO托管开始,CSGO死斗</i></b>\n...");
                // Starts at 1 and gains 5 per pass, so it reads 596 then 601: the limit triggers
                // on the 120th pass, roughly ten minutes in.
                uint time = 1;

                while (Round.IsStarted)
                {
                    Thread.Sleep(5000);

                    time += 5;

                    if (time >= 600 || Warhead.IsDetonated)
                    {
                        Thread.Sleep(1000);
                        break;
                    }

                    var n = 0;
                    var p = 0;

                    // Counts Chaos Insurgency and MTF players; when either side is empty the round
                    // is ended and the method returns, with finally still running.
                    var players = PlayerManager.players;
                    for (int i = players.Count - 1; i >= 0; i--)
                    {
                        Exiled.API.Features.Player player = Player.Get(players[i]);
                        if (player.Role.Team == Team.CHI) p++;
                        if (player.Role.Team == Team.MTF) n++;
                    }

                    if (p == 0 || n == 0)
                    {
                        Map.Broadcast(3, "<i><b>游戏结束</b></i>");
                        Round.EndRound();
                        return;
                    }
                }

                // Both checks can be true together, in which case both messages go out.
                if (time >= 600) { Map.Broadcast(3, "<i><b>到达时限！游戏结束</b></i>"); }
                if (Warhead.IsDetonated) { Map.Broadcast(3, "核弹爆炸！本次游戏结束"); }
                Thread.Sleep(5000);

            }
            catch (Exception e)
            {
                Manage(6, e.Message, 3);
            }
            finally
            {
                // Resets the field directly so a later Running = true can start a fresh match;
                // order 3 then releases the lock only if the round is still running and locked.
                IsCSGO = false;
                Manage(3, null, 3);
                Manage(6, "游戏结束", 3);
            }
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
                // Orders: 3 releases a held round lock, 5 starts the round if needed and locks it,
                // 6 unlocks and broadcasts extend, 7 runs Next for five seconds, 8 ends the round;
                // other values do nothing.
                switch (order)
                {
                    //关门
                    case 3:

                        if (Round.IsStarted && Exiled.API.Features.Round.IsLocked)
                        {
                            Round.IsLocked = false;
                            Round.IsLobbyLocked = false;
                        }

                        break;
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
                    //BestChoice
                    case 7:
                        CoroutineHandle a = Timing.RunCoroutine(Next());
                        Timing.CallDelayed(5, () => { Timing.KillCoroutines(a); });
                        break;
                    //关闭回合
                    case 8:
                        Round.EndRound();
                        break;
                    default: break;

                }
            }
            catch (System.Exception e)
            {
                Exiled.API.Features.Log.Info(e.Message);
            }

        }

    }

    /// <summary>
    /// 管理员开始一个娱乐模式
    /// </summary>
    public abstract class 娱乐命令 : ICommand
    {
        public abstract string Command { get; }

        public string[] Aliases => Array.Empty<string>();

        public abstract string Description { get; }

        protected abstract void Start();

        /// <summary>
        /// Shared entry point: rejects the host console, requires CheckAdmin, then calls the
        /// subclass's Start and replies with its Description.
        /// </summary>
        public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
        {
            Player player = Player.Get((sender as CommandSender).SenderId);
            if (player == null || player.IsHost)
            {
                response = "服务端不可使用";
                return false;
            }
            response = string.Empty;
            if (!UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response)) return false;
            Start();
            response = Description;
            return true;
        }
    }

    [CommandHandler(typeof(ClientCommandHandler))]
    public class CSGO命令 : 娱乐命令
    {
        public override string Command => "csgo";

        public override string Description => "开始一轮CSGO死斗";

        protected override void Start() => CSGO.Instance.Running = true;
    }
}
