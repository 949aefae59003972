/*
 * Admin command that grants or revokes a target player's extra-colour permission through
 * UserRecord.SetMoreColor, finding the player by numeric id. It needs the rank switch on, a
 * non-host sender and a passing CheckAdmin.
 */
using CommandSystem;

/// <summary>
/// 彩色命令
/// </summary>
namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 彩色 : ICommand
    {
        public string Command => "Colour";

        public string Description => "Colour：是否开启单个颜色";

        public string[] Aliases => new string[] { "caise" };

        public bool Execute(System.ArraySegment<string> arguments, ICommandSender sender, out string response)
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

            response = "无权限请联系腐竹";
            if (!UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response)) return false;

            //如果提供了玩家id进行操作
            if (arguments.Count >= 2 && int.TryParse(arguments.Array[1], out int id))
            {

                string value = arguments.Array[2];

                // Walks the raw player game objects, skipping null entries, and resolves each to
                // an Exiled player to compare ids.
                foreach (var gameObject in PlayerManager.players)
                {
                    if (gameObject == null) continue;

                    Exiled.API.Features.Player player1 = Exiled.API.Features.Player.Get(gameObject);

                    //如果是这个玩家
                    if (player1.Id == id)
                    {
                        //设置彩色权限
                        bool state = value.ToLower() == "true";
                        UserRecord.SetMoreColor(player1.UserId, state);
                        //返回信息
                        response = "玩家id:" + player1.Nickname + " 设置彩色权限为 " + (state ? "启用" : "关闭");
                        return true;
                    }
                }
            }
            response = "请提供玩家ID";
            return false;
        }
    }

}
