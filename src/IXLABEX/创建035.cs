/*
 * Client command "scp35". When IsScp035 is on and the caller passes CheckAdmin, it turns the
 * player with the given numeric Id into SCP-035 through Scp035.Instance.CreateScp035, then stops
 * at the first match.
 */
using CommandSystem;
using Exiled.API.Features;
using System;
using UnityEngine;

namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 创建035 : ICommand
    {
        public string Command
        {
            get
            {
                return "scp35";
            }
        }

        public string Description
        {
            get
            {
                return "创建SCP035";
            }
        }

        public string[] Aliases => Array.Empty<string>();
        public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
        {
            bool result;
            bool flag = !UserRecord.ELVALINPlugin.Config.IsScp035;
            if (flag)
            {
                response = "命令已经关闭，或者服务器未启动!";
                result = false;
            }
            else
            {

                Player player = Player.Get(((CommandSender)sender).SenderId);
                // The success text is set before CheckAdmin, which receives response by ref and
                // may replace it with its own message.
                response = "成为SCP035!";
                bool flag6 = !UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response);
                if (flag6)
                {
                    result = false;
                }
                else
                {
                    // At least two segment entries are required, and the Id is parsed from index 1
                    // of arguments.Array, the segment's backing array.
                    bool flag7 = arguments.Count >= 2;
                    if (flag7 && int.TryParse(arguments.Array[1], out int id))
                    {
                        // Null entries in PlayerManager.players are skipped, and the first player
                        // whose Id equals the parsed value is converted.
                        foreach (GameObject gameObject in PlayerManager.players)
                        {
                            bool flag8 = gameObject == null;
                            if (!flag8)
                            {
                                Player target = Player.Get(gameObject);
                                bool flag9 = target.Id == id;
                                if (flag9)
                                {
                                    Scp035.Instance.CreateScp035(target);
                                    response = "已变为SCP035！";
                                    return true;
                                }
                            }
                        }
                    }
                    // When arguments are missing, the Id does not parse or no player matches, the
                    // command returns false and response keeps its earlier text.
                    result = false;
                }
            }
            return result;
        }
    }
}
