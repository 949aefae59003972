/*
 * Client command that shows the calling player their own level, points, experience and rank title
 * from the in-memory record list, gated by the points switch in the plugin config.
 */
using System;
using CommandSystem;

namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 商城 : ICommand
    {
        public string Command => "shop";
        public string[] Aliases => new string[] { "sc" };
        public string Description => "shop:积分相关命令";

        public bool Execute(ArraySegment<string> Arguments, ICommandSender sender, out string response)
        {
            // Every path below overwrites this; it only satisfies the out parameter up front.
            response = string.Empty;            

            if (!UserRecord.ELVALINPlugin.Config.积分)
            {
                response = "积分功能未开启";
                return false;
            }

            Exiled.API.Features.Player player = Exiled.API.Features.Player.Get((sender as CommandSender).SenderId);
            if (player == null || player.IsHost)
            {
                response = "服务端不可使用";
                return false;
            }

            // Matches on the player's UserId; a player with no record gets a failure reply
            // carrying that id so an admin can repair the entry.
            UserRecord user = UserRecord.UserRecordList.Find(X => X.UserID == player.UserId);
            if (user != null)
            {
                response = string.Format("" +
                    "\n玩家 {0}" +
                    "\n等级 {1}" +
                    "\n积分 {2}" +
                    "\n经验 {3}" +
                    "\n称号 {4}",
                    player.Nickname, user.Level, user.JF, user.Experience, user.RankName);
                return true;
            }
            else
            {
                response = $"未能查询到玩家等级，请联系管理员修复，玩家 SteamID: {player.UserId}";
                return false;
            }
        }
    }
}
