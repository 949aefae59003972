/*
 * Client command 积分 (alias score) that reports the caller's level, points, experience and rank
 * from the stored record list. It fails with a config hint when the 积分 setting is off, and fails
 * when the sender resolves to no player or to the host. When no UserRecord matches the caller's
 * UserId, it fails and returns that id for adding to the records file.
 */
using CommandSystem;
using Exiled.API.Features;
using System;

namespace IXLABEX
{
	[CommandHandler(typeof(ClientCommandHandler))]
	public class 积分 : ICommand
	{
		public string Command
		{
			get
			{
				return "积分";
			}
		}

		public string[] Aliases
		{
			get
			{
				return new string[]
				{
					"score"
				};
			}
		}

		public string Description
		{
			get
			{
				return "随机事件系统";
			}
		}

		public bool Execute(ArraySegment<string> Arguments, ICommandSender sender, out string response)
		{
			response = string.Empty;
			bool flag = !UserRecord.ELVALINPlugin.Config.积分;
			bool result;
			if (flag)
			{
				response = "在<积分.yml>配置文件中的 [ 积分 ]改为<true>开启";
				result = false;
			}
			else
			{
				Player player = Player.Get(((CommandSender)sender).SenderId);
				bool flag2 = player == null || player.IsHost;
				if (flag2)
				{
					response = "失败, 请检查自己是否在<服务器>内执行了指令!!";
					result = false;
				}
				else
				{
					// Linear search that takes the first record with a matching UserID.
					UserRecord userRecord = UserRecord.UserRecordList.Find((UserRecord r) => r.UserID == player.UserId);
					bool flag3 = userRecord != null;
					if (flag3)
					{
						response = string.Format("输出玩家信息成功,昵称: <{0}> 等级: <{1}> 积分: <{2}> 经验: <{3}> 称号: <{4}> ",
							player.Nickname,
							userRecord.Level,
							userRecord.JF,
							userRecord.Experience,
							userRecord.RankName);
						result = true;
					}
					else
					{
						response = "输出失败, 请检查你是否加入过游戏, 将以下指令复制到<积分.yml>中获得你的信息:\n" + player.UserId;
						result = false;
					}
				}
			}
			return result;
		}
	}
}
