/*
 * Admin command 等级 (alias lv) with the same sender, config and CheckAdmin gates as 称号, here using
 * LevelEnabled. It parses an Id and a level from array indices 1 and 2, finds the online player
 * with that Id and calls UserRecord.SetLevel. On success it rewrites the display name with the
 * level prefix. A missing player or unparsable number falls through to the usage text.
 */
using CommandSystem;
using Exiled.API.Features;
using System;

namespace IXLABEX
{
	[CommandHandler(typeof(ClientCommandHandler))]
	public class 等级 : ICommand
	{
		public string Command
		{
			get
			{
				return "等级";
			}
		}

		public string Description
		{
			get
			{
				return "检查和管理其他玩家的等级";
			}
		}

		public string[] Aliases
		{
			get
			{
				return new string[]
				{
					"lv"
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
				bool flag2 = !UserRecord.ELVALINPlugin.Config.LevelEnabled;
				if (flag2)
				{
					response = "在<积分.yml>配置文件中的 [ Level ]改为<true>开启";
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
						if (flag4 && int.TryParse(arguments.Array[1], out int id) && int.TryParse(arguments.Array[2], out int level))
						{
							foreach (UnityEngine.GameObject gameObject in PlayerManager.players)
							{
								bool flag5 = gameObject == null;
								if (!flag5)
								{
									Player player2 = Player.Get(gameObject);
									bool flag6 = player2.Id == id;
									if (flag6)
									{
										bool flag7 = UserRecord.SetLevel(player2.UserId, level);
										if (flag7)
										{
											// Uses the same colored prefix format as
											// 等级管理.PlayerVerified, so level 5 shows as [5] before
											// the nickname both now and after the player
											// reconnects.
											player2.DisplayNickname = string.Format("<color=#00FF00><b>[</b><color=#1e90ff>{0}</color><b>]</b></color> {1}", level, player2.Nickname);
											response = "修改成功! 玩家<" + player2.Nickname + "> 等级为<" + level.ToString();
											result = true;
										}
										else
										{
											response = "修改失败";
											result = false;
										}
										// Returns from inside the loop on both success and
										// failure, so later players with the same Id are never
										// checked.
										return result;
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
