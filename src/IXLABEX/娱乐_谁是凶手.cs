/*
 * Client command that switches on the 谁是凶手 singleton once its config flag is set, at least five
 * players are online and no round of it is already running.
 */
using CommandSystem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXLABEX
{
    [CommandHandler(typeof(ClientCommandHandler))]
    public class 娱乐_谁是凶手 : ICommand
    {
        public string Command => "game";

        public string Description => "开始一轮谁是凶手游戏";

        public string[] Aliases => new string[] { "guess" };

        public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
        {

            if (!UserRecord.ELVALINPlugin.Config.娱乐_谁是凶手)
            {
                response = "本功能没有开启";
                return false;
            }

            // Counts every entry in Player.List; with four players it refuses.
            int count = Exiled.API.Features.Player.List.Count();

            if (count < 5)
            {
                response = "没有足够5个玩家，无法开启游戏";
                return false;
            }


            if (谁是凶手.Instance.Running)
            {
                response = "谁是凶手正在运行!";
                return false;
            }

            // The running check just above keeps a second start from being issued while one is
            // active.
            谁是凶手.Instance.Running = true;

            response = "已开启120秒后的谁是凶手游戏，5分钟后狙击随机2个玩家。";

            return true;


        }
    }


}
