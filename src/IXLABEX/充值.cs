/*
 * Client console command "cz" (alias 充值). When the 积分 option is on, it finds the calling player's
 * UserRecord by UserId and replies with their nickname, level, points, experience and rank name.
 * It only reads the record; no value is changed here.
 */
using System;
using CommandSystem;
using Exiled.API.Features;
using MEC;
using UnityEngine;
namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 充值 : ICommand
    {
        public string Command
        {
            get
            {
                return "cz";
            }
        }
        public string[] Aliases
        {
            get
            {
                return new string[]
                {
                    "充值"
                };
            }
        }
        public string Description
        {
            get
            {
                return "充值积分";
            }
        }
        public bool Execute(ArraySegment<string> Arguments, ICommandSender sender, out string response)
        {
            response = string.Empty;
            // Read from the live config on each call, so toggling the option needs no
            // re-registration.
            bool 积分 = UserRecord.ELVALINPlugin.Config.积分;
            bool result;
            if (!积分)
            {
                response = "命令关闭";
                result = false;
            }
            else
            {
                Player player = Player.Get(((CommandSender)sender).SenderId);
                // Calls from the server console or from senders that are not players are rejected
                // before any record lookup.
                bool flag = player == null || player.IsHost;
                if (flag)
                {
                    response = "服务器或非玩家对等体！\n";
                    result = false;
                }
                else
                {
                    // Find returns the first record whose UserID matches, or null when the player
                    // has none.
                    UserRecord userRecord = UserRecord.UserRecordList.Find((UserRecord r) => r.UserID == player.UserId);
                    bool flag2 = userRecord != null;
                    if (flag2)
                    {
                        // The placeholders map in order to nickname, Level, JF, Experience and
                        // RankName.
                        response = string.Format("昵称:{0}\n等级为:{1}\n积分为:{2}\n经验为:{3}\n称号为:{4}\n",
                        player.Nickname,
                        userRecord.Level,
                        userRecord.JF,
                        userRecord.Experience,
                        userRecord.RankName);
                        result = true;
                    }
                    else
                    {
                        response = "没有找到用户:" + player.UserId;
                        result = false;
                    }
                }
            }
            return result;
        }
    }
}
