/*
 * Defines three client console commands and one damage handler. 造反 lets a ClassD or Scientist set
 * the session key "MiGong.造反" and announce it. Any other non-SCP caller clears their own key and
 * gets a list of marked players who are not spectators. 造反功能.Hurting reads that key to cut damage
 * between marked players and non-SCPs during the first ten minutes. 颜色 lets an admin set a
 * player's rank color by numeric id, and 骑乔碧萝 binds the caller to 乔碧萝.Instance and restarts its
 * RideQbl coroutine.
 */
using CommandSystem;
using Exiled.API.Features;
using MEC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 造反 : ICommand
    {
        public string Command => "造反";

        public string[] Aliases => new string[] { "反" };
        public string Description => "铲除yz :*_*:";

        public bool Execute(ArraySegment<string> Arguments, ICommandSender sender, out string response)
        {

            response = string.Empty;
            if (!Round.IsStarted)
            {
                response = "本回合还未开始.";
                return false;
            }
            if (!UserRecord.ELVALINPlugin.Config.造反)
            {
                response = "未开启功能";
                return false;
            }
            // The caller is looked up by the sender's id. A failed lookup or the host player is
            // rejected next.
            Player caller = Player.Get((sender as CommandSender).SenderId);
            if (caller == null || caller.IsHost)
            {
                response = "你在干嘛?";
                return false;
            }
            if (caller.IsScp)
            {
                response = "你已经是scp了.";
                return false;
            }
            // A ClassD or Scientist ends up with exactly one mark. An old one is removed first
            // because Add on an existing key throws.
            if (caller.Role == RoleType.ClassD || caller.Role == RoleType.Scientist)
            {
                if (caller.SessionVariables.ContainsKey("MiGong.造反"))
                    caller.SessionVariables.Remove("MiGong.造反");
                // Only the key's presence is checked anywhere here. The stored value is null.
                caller.SessionVariables.Add("MiGong.造反", null);
                Functions.Broadcast($"[叛变] : {Functions.RoleNameToChinese(caller.Role)} {caller.Nickname} 已经变成邪恶scp...\n造成伤害提示.", 3, false);
                response = "你已叛变...";
                return true;
            }
            // Any other role clears its own mark before the listing, so the caller never appears
            // in it.
            if (caller.SessionVariables.ContainsKey("MiGong.造反"))
                caller.SessionVariables.Remove("MiGong.造反");
            string rebels = string.Empty;
            // Names are appended with two leading spaces each, so two marked players give "  A
            // B". With none, the text becomes 无.
            foreach (Player player in Player.List)
                if (player.Role != RoleType.Spectator)
                    if (player.SessionVariables.ContainsKey("MiGong.造反"))
                        rebels = $"{rebels}  {player.Nickname}";
            if (rebels == string.Empty)
                rebels = "无";
            response = $"当前叛变: {rebels}";
            return true;
        }
    }



    public class 造反功能
    {
        public static 造反功能 造反 = new 造反功能();

        /// <summary>
        /// The target rule runs first: a marked target hit by a non-SCP takes 1 damage and the
        /// method returns before the attacker rule. A marked attacker hitting a non-SCP deals 1.
        /// From 10 elapsed minutes, finding a mark removes it instead, so at 9 minutes a marked
        /// attacker shooting a ClassD deals 1, and at 10 the same hit deals full damage.
        /// </summary>
        public void Hurting(Exiled.Events.EventArgs.HurtingEventArgs ev)////造反功能
        {
            Player target = ev.Target;
            Player attacker = ev.Attacker;
            if (target == null || attacker == null)
                return;

            if (target.SessionVariables.ContainsKey("MiGong.造反"))
            {
                if (Round.ElapsedTime.TotalMinutes >= 10)
                {
                    target.SessionVariables.Remove("MiGong.造反");
                }
                else if (!attacker.IsScp)
                {
                    attacker.ShowHint("你不能伤害一个\n<color=red> 反叛的好人</color>", 0.5f);
                    ev.Amount = 1;
                    return;
                }
            }
            if (attacker.SessionVariables.ContainsKey("MiGong.造反"))
            {
                if (Round.ElapsedTime.TotalMinutes >= 10)
                {
                    attacker.SessionVariables.Remove("MiGong.造反");
                }
                else if (!target.IsScp)
                {
                    attacker.ShowHint("你不能伤害好人.", 1);
                    ev.Amount = 1;
                }
            }
        }


        /// <summary>
        /// Config is not read. The handler is attached regardless of the 造反 setting, which only the
        /// command checks.
        /// </summary>
        public void Register(ELVALIN_Config Config)
        {
            Exiled.Events.Handlers.Player.Hurting += Hurting;
        }

        public void UnRegister()
        {
            Exiled.Events.Handlers.Player.Hurting -= Hurting;
        }
    }

    [CommandHandler(typeof(ClientCommandHandler))]
    public class 颜色 : ICommand
    {
        public string Command => "颜色";

        public string Description => "管理权限设置其他人权限名称颜色";

        public string[] Aliases => new string[] { "color" };

        /// <summary>
        /// The id comes from arguments.Array[1] and the color from arguments.Array[2], both read
        /// from the backing array. The id must parse as an int and is compared with Player.Id.
        /// </summary>
        public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
        {
            Player player = Player.Get((sender as CommandSender).SenderId);

            if (player == null || player.IsHost)
            {
                response = "你在干嘛?";
                return false;
            }
            if (!UserRecord.ELVALINPlugin.Config.RankEnabled)
            {
                response = "未开启功能";
                return false;
            }
            // Preset to the usage text and passed by ref, so CheckAdmin can replace it. Whatever
            // it holds is returned when CheckAdmin fails.
            response = "缺少参数: color (玩家ID) (color颜色)";
            if (UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response))
            {
                if (arguments.Count >= 2 && int.TryParse(arguments.Array[1], out int playerID))
                {
                    string RankColor = arguments.Array[2];

                    // Stops at the first player whose Id matches. The lowercased color is applied
                    // and also stored through UserRecord.SetColor. If no player matches, the id
                    // error below is returned.
                    foreach (GameObject gameObject in PlayerManager.players)
                    {
                        if (gameObject == null)
                            continue;
                        Player player2 = Player.Get(gameObject);
                        if (player2.Id == playerID)
                        {
                            player2.RankColor = RankColor.ToLower();
                            UserRecord.SetColor(player2.UserId, RankColor.ToLower());
                            response = "文字颜色修改成功";
                            return true;
                        }

                    }

                }
                response = "玩家ID错误";
                return false;
            }
            return false;
        }
    }
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 骑乔碧萝 : ICommand
    {

        public string Command => "骑乔碧萝";

        public string Description => "loser > > 骑乔碧萝 < <";

        public string[] Aliases => new string[] { "qbl" };

        /// <summary>
        /// While a ride is active, the command only ends it when the stored target is null or is
        /// the caller, and otherwise just reports success. With no ride, a caller within 4 units of
        /// QblSourcePlayer becomes the target, so 3.5 succeeds and 4.2 is refused.
        /// </summary>
        public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
        {
            Player rider = Player.Get((sender as CommandSender).SenderId);
            if (rider == null || rider.IsHost)
            {
                response = "你在干嘛?";
                return false;
            }
            if (乔碧萝.Instance.QblSourcePlayer == null)
            {
                response = "scp不在同一个区域.";
                return false;
            }
            if (乔碧萝.Instance.hasQblTarget)
            {
                if (乔碧萝.Instance.QblTarget == null || 乔碧萝.Instance.QblTarget == rider)
                {
                    乔碧萝.Instance.hasQblTarget = false;
                }
            }
            else if (Vector3.Distance(乔碧萝.Instance.QblSourcePlayer.Position, rider.Position) <= 4)
            {
                Map.Broadcast(5, $"{rider.Nickname} : 骑上啦～乔碧萝! 80秒后自动结束.");
                乔碧萝.Instance.QblTarget = rider;
                乔碧萝.Instance.hasQblTarget = true;
                // Every stored handle is killed and the list cleared before the new one is added,
                // so the list holds only the latest RideQbl handle.
                foreach (CoroutineHandle handle in 乔碧萝.Instance.Coroutines)
                {
                    Timing.KillCoroutines(handle);
                }
                乔碧萝.Instance.Coroutines.Clear();
                乔碧萝.Instance.Coroutines.Add(Timing.RunCoroutine(乔碧萝.Instance.RideQbl(), Segment.Update));
            }
            else
            {
                response = "4米内才可骑乔碧萝";
                return false;
            }

            response = "成功";
            return true;
        }
    }

}
