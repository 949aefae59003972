/*
 * Admin command that switches the sender's current room lights off or sets their intensity, gated
 * by the room-light config switch and refused to the host and to spectators.
 */
using CommandSystem;
using MEC;

/// <summary>
/// 房间是否开灯
/// </summary>
namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 房间亮度 : ICommand
    {
        public string Command => "Room";

        public string Description => "Room：设置房间颜色";

        public string[] Aliases => new string[] { "fjlight" };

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

            if (arguments.Count >= 1) 
            {

                // float.Parse throws on text that is not a number, and nothing here catches it.
                float light = float.Parse(arguments.Array[1]);

                player.CurrentRoom.FlickerableLightController.enabled = true;
                // Example: -1 turns the room's lights off at once; 0.5 turns them on and, five
                // seconds later, reapplies the room's own colour at intensity 0.5 over 0.1
                // seconds.
                if (light < 0)
                {
                    player.CurrentRoom.LightsOn = false;
                }
                else 
                {
                    player.CurrentRoom.LightsOn = true;
                    //延时设置房间颜色 - 等待人物进入房间再执行
                    Timing.CallDelayed(5, () => { player.CurrentRoom.FlickerableLightController.OverrideLightsColor(player.CurrentRoom.Color, light, 0.1f); });

                }
                response = "灯光亮度设置为 " + light.ToString();
                return true;
            }

            response = "请提供玩家ID";
            return false;
        }
    }

}
