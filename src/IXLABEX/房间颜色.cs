/*
 * Admin command that tints the sender's current room with an RGB colour after a five-second delay,
 * or resets the room colour when fewer than three values are given.
 */
using CommandSystem;
using MEC;

/// <summary>
/// 房间颜色命令
/// </summary>
namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 房间颜色 : ICommand
    {
        public string Command => "Color";

        public string Description => "Color：设置房间颜色";

        public string[] Aliases => new string[] { "fjcolor" };

        public bool Execute(System.ArraySegment<string> arguments, ICommandSender sender, out string response)
        {
            if (!UserRecord.ELVALINPlugin.Config.RoomLightEnable)
            {
                response = "本功能尚未开启!";
                return false;
            }

            response = string.Empty;

            Exiled.API.Features.Player player = Exiled.API.Features.Player.Get((sender as CommandSender).SenderId);

            if (player == null || player.IsHost)
            {
                response = "服务端不可使用";
                return false;
            }

            if (player.Role.Type == RoleType.Spectator)
            {
                response = "但这里没有灯电";
                return false;
            }

            if (!UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response)) return false;

            else if (arguments.Count >= 3)
            {

                // Components go straight into UnityEngine.Color, whose channels run 0 to 1, so "1
                // 0 0" gives red; float.Parse throws on non-numeric text.
                float R = float.Parse(arguments.Array[1]);
                float G = float.Parse(arguments.Array[2]);
                float B = float.Parse(arguments.Array[3]);

                //延时设置房间颜色 - 等待人物进入房间再执行
                Timing.CallDelayed(5, () => { player.CurrentRoom.FlickerableLightController.OverrideLightsColor(new UnityEngine.Color(R, G, B), 0.9f, 0.5f); });


                //返回信息
                response = $"已将房间颜色设置为 {R}:{G}:{B}";
                return true;
            }
            else
            {
                // With too few arguments the room's colour is reset and the call still reports
                // failure.
                player.CurrentRoom.ResetColor();
                response = "请提供玩家ID";
                return false;
            }
        }
    }

}
