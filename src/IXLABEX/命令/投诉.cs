/*
 * Admin-only client command that sets another online player's displayed rank title by numeric
 * player id and announces the change to the whole server. It refuses the host console, then
 * requires both the RankEnabled and Complain config switches, then an admin check, before touching
 * any player. Without a matching id it replies with a listing of the current players and fails.
 */
using CommandSystem;
using System;
using IXLABEX;

namespace IXLABEX.命令
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 投诉 : ICommand
    {
        public string Command => "投诉";

        public string Description => "投诉：投诉玩家";

        public string[] Aliases => new string[] { "tusu" };

        public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
        {
            Exiled.API.Features.Player player = Exiled.API.Features.Player.Get((sender as CommandSender).SenderId);

            if (player == null || player.IsHost)
            {
                response = "服务端不可使用";
                return false;
            }

            if (!UserRecord.ELVALINPlugin.Config.RankEnabled)
            {
                response = "称号功能未开启!";
                return false;
            }

            if (!UserRecord.ELVALINPlugin.Config.Complain)
            {
                response = "投诉功能未开启!";
                return false;
            }

            // Preset so that a failed CheckAdmin returns this text unless CheckAdmin, which
            // receives it by ref, replaces it.
            response = "无权限请联系腐竹";
            if (!UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response)) return false;

            //如果提供了玩家id进行操作
            if (arguments.Count >= 2 && int.TryParse(arguments.Array[1], out int id))
            {
                string rankName = arguments.Array[2];
                foreach (var player1 in Exiled.API.Features.Player.List)
                {

                    if (player1 == null) continue;
                    //如果是这个玩家
                    if (player1.Id == id)
                    {
                        //修改玩家称号
                        player1.RankName = rankName;
                        Exiled.API.Features.Map.Broadcast(10, $"玩家 {player1.Nickname} 的称号被设置为{ rankName}");
                        //返回信息
                        response = "已设置!";
                        return true;
                    }
                }
            }
            response = "请提供玩家ID\r\n当前玩家列表:";
            foreach (var player1 in Exiled.API.Features.Player.List)
            {
                response += string.Format("ID: {0} 称号: {1}", player1.Id, player1.Nickname);
            }
            return false;
        }
    }
}
