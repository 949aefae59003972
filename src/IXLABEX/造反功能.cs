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
            Player yaozjiao = Player.Get((sender as CommandSender).SenderId);
            if (yaozjiao == null || yaozjiao.IsHost)
            {
                response = "你在干嘛?";
                return false;
            }
            if (yaozjiao.IsScp)
            {
                response = "你已经是scp了.";
                return false;
            }
            if (yaozjiao.Role == RoleType.ClassD || yaozjiao.Role == RoleType.Scientist)
            {
                if (yaozjiao.SessionVariables.ContainsKey("MiGong.造反"))
                    yaozjiao.SessionVariables.Remove("MiGong.造反");
                yaozjiao.SessionVariables.Add("MiGong.造反", null);
                Functions.Broadcast($"[叛变] : {Functions.RoleNameToChinese((RoleType)yaozjiao.Role)} {yaozjiao.Nickname} 已经变成邪恶scp...\n造成伤害提示.", 3, false);
                response = "你已叛变...";
                return true;
            }
            if (yaozjiao.SessionVariables.ContainsKey("MiGong.造反"))
                yaozjiao.SessionVariables.Remove("MiGong.造反");
            string gg = string.Empty;
            foreach (Player player in Player.List)
                if (player.Role != RoleType.Spectator)
                    if (player.SessionVariables.ContainsKey("MiGong.造反"))
                        gg = $"{gg}  {player.Nickname}";
            if (gg == string.Empty)
                gg = "无";
            response = $"当前叛变: {gg}";
            return true;
        }
    }



    public class 造反功能
    {
        public static 造反功能 造反 = new 造反功能();

        public void Hurting(Exiled.Events.EventArgs.HurtingEventArgs ev)////造反功能
        {
            Player sangzhe = ev.Target;
            Player shabiao = ev.Attacker;
            if (sangzhe == null || shabiao == null)
                return;

            if (sangzhe.SessionVariables.ContainsKey("MiGong.造反"))
            {
                if (Round.ElapsedTime.TotalMinutes >= 10)
                {
                    sangzhe.SessionVariables.Remove("MiGong.造反");
                }
                else if (!shabiao.IsScp)
                {
                    shabiao.ShowHint("你不能伤害一个\n<color=red> 反叛的好人</color>", 0.5f);
                    ev.Amount = 1;
                    return;
                }
            }
            if (shabiao.SessionVariables.ContainsKey("MiGong.造反"))
            {
                if (Round.ElapsedTime.TotalMinutes >= 10)
                {
                    shabiao.SessionVariables.Remove("MiGong.造反");
                }
                else if (!sangzhe.IsScp)
                {
                    shabiao.ShowHint("你不能伤害好人.", 1);
                    ev.Amount = 1;
                }
            }
        }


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
            response = $"缺少参数: color (玩家ID) (color颜色)";
            if (UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response))
            {
                if (arguments.Count >= 2 && int.TryParse(arguments.Array[1], out int playerID))
                {
                    string RankColor = arguments.Array[2];

                    foreach (GameObject gameObject in PlayerManager.players)
                    {
                        if (gameObject == null)
                            continue;
                        Player player2 = Player.Get(gameObject);
                        if (player2.Id == playerID)
                        {
                            player2.RankColor = RankColor.ToLower();
                            UserRecord.SetColor(player2.UserId, RankColor.ToLower());
                            response = $"文字颜色修改成功";
                            return true;
                        }

                    }

                }
                response = $"玩家ID错误";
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

        public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
        {
            Player yaozjiao2 = Player.Get((sender as CommandSender).SenderId);
            if (yaozjiao2 == null || yaozjiao2.IsHost)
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
                if (乔碧萝.Instance.QblTarget == null || 乔碧萝.Instance.QblTarget == yaozjiao2)
                {
                    乔碧萝.Instance.hasQblTarget = false;
                }
            }
            else if (Vector3.Distance(乔碧萝.Instance.QblSourcePlayer.Position, yaozjiao2.Position) <= 4)
            {
                Map.Broadcast(5, $"{yaozjiao2.Nickname} : 骑上啦～乔碧萝! 80秒后自动结束.");
                乔碧萝.Instance.QblTarget = yaozjiao2;
                乔碧萝.Instance.hasQblTarget = true;
                foreach (CoroutineHandle handle in 乔碧萝.Instance.Coroutines3)
                {
                    Timing.KillCoroutines(new CoroutineHandle[]
                    {
                handle
                    });
                }
                乔碧萝.Instance.Coroutines3.Clear();
                乔碧萝.Instance.Coroutines3.Add(Timing.RunCoroutine(乔碧萝.Instance.SecondCounter3(), Segment.Update));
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
