/*
 * Admin command 称号 (alias rank) that sets an online player's rank name and stores it through
 * UserRecord.SetRank. The checks run in order: the sender must be a real player, RankEnabled must
 * be on, then CheckAdmin, which fills the response when it refuses. It takes the target Id from
 * index 1 and the rank from index 2, scans PlayerManager.players and returns on the first match.
 * Any other outcome returns the usage text.
 */
using CommandSystem;
using Exiled.API.Features;
using System;

namespace IXLABEX
{
	[CommandHandler(typeof(ClientCommandHandler))]
	public class 称号 : ICommand
	{
		public string Command
		{
			get
			{
				return "称号";
			}
		}

		public string Description
		{
			get
			{
				return "积分-称号";
			}
		}

		public string[] Aliases
		{
			get
			{
				return new string[]
				{
					"rank"
				};
			}
		}

		public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
		{
			Player player = Player.Get(((CommandSender)sender).SenderId);
			bool flag = player == null || player.IsHost;
			bool result;
			if (flag)
			{
				response = "失败, 请检查自己是否在<服务器>内执行了指令!!";
				result = false;
			}
			else
			{
				bool flag2 = !UserRecord.ELVALINPlugin.Config.RankEnabled;
				if (flag2)
				{
					response = "在<积分.yml>配置文件中的 [ Rank ]改为<true>开启";
					result = false;
				}
				else
				{
					response = string.Empty;
					bool flag3 = !UserRecord.ELVALINPlugin.CheckAdmin(player.UserId, ref response);
					if (flag3)
					{
						result = false;
					}
					else
					{
						bool flag4 = arguments.Count >= 2;
						// Indexes the segment's underlying array rather than the segment, so
						// positions count from the start of that array.
						if (flag4 && int.TryParse(arguments.Array[1], out int i))
						{
							string rankname = arguments.Array[2];
							foreach (UnityEngine.GameObject gameObject in PlayerManager.players)
							{
								// Null GameObjects in the player list are skipped.
								bool flag5 = gameObject == null;
								if (!flag5)
								{
									Player player2 = Player.Get(gameObject);
									bool flag6 = player2.Id == i;
									if (flag6)
									{
										player2.RankName = rankname;
										UserRecord.SetRank(player2.UserId, rankname);
										response = "修改成功";
										return true;
									}
								}
							}
						}
						response = "可以使用指令<称号.积分.昵称.称号>";
						result = false;
					}
				}
			}
			return result;
		}
	}
}
