/*
 * Client command "变燕双鹰" (alias 绝云望月) that turns the caller themself into 燕双鹰 through
 * 燕双鹰.Instance.CreateScp2Eagle. Three gates run in order: the 启用燕双鹰 option, then a real non-host
 * player as sender, then CheckAdmin.
 */
using System;
using CommandSystem;
using Exiled.API.Features;
using MEC;
using UnityEngine;
namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 变燕双鹰 : ICommand
    {
        public string Command
        {
            get
            {
                return "变燕双鹰";
            }
        }

        public string Description
        {
            get
            {
                return "强制变为燕双鹰";
            }
        }

        public string[] Aliases
        {
            get
            {
                return new string[]
                {
                    "绝云望月"
                };
            }
        }

        public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
        {

            // Read from the live config on each call, so switching the option off closes the
            // command at once.
            bool flag = !UserRecord.ELVALINPlugin.Config.启用燕双鹰;
            bool result;
            if (flag)
            {
                response = "命令已经关闭，或者服务器未启动!";
                result = false;
            }
            else
            {
                Player player = Player.Get(((CommandSender)sender).SenderId);
                bool flag2 = player == null || player.IsHost;
                if (flag2)
                {
                    response = "服务器或非玩家对等体！\n";
                    result = false;
                }
                else
                {
                    // Cleared before CheckAdmin, so a refusal returns only what CheckAdmin writes
                    // into response.
                    response = string.Empty;
                    bool flag3 = !UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response);
                    if (flag3)
                    {
                        result = false;
                    }
                    else
                    {
                        // Acts on the sender only; this command takes no target argument.
                        燕双鹰.Instance.CreateScp2Eagle(player);
                        response = "燕双鹰变身完成！";
                        result = true;
                    }
                }
            }
            return result;
        }
    }
}
