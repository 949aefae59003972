/*
 * Client command 聊天 (alias say) that shows a chat message to everyone as a map-wide hint. It
 * builds a header from the nickname and team name, joins the arguments and escapes angle brackets.
 * It then appends the block to the shared UserRecord.TextDataVar and shows the whole accumulated
 * text for 5 seconds. 5.1 seconds later it takes that block back out and deletes the related hints
 * through GetHint.
 */
using CommandSystem;
using Exiled.API.Features;
using System;
using MEC;

namespace IXLABEX
{
	[CommandHandler(typeof(ClientCommandHandler))]
	public class 聊天 : ICommand
	{
		public string Command
		{
			get
			{
				return "聊天";
			}
		}

		public string Description
		{
			get
			{
				return "QUEP聊天指令";
			}
		}

		public string[] Aliases
		{
			get
			{
				return new string[]
				{
					"say"
				};
			}
		}

		public bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response)
		{
			bool flag = !UserRecord.ELVALINPlugin.Config.SayEnabled;
			bool result;
			if (flag)
			{
				response = "指令被管理员屏蔽,请在<积分.yml>找到[SayEnabled]改为<true>开启";
				result = false;
			}
			else
			{
				Player player = Player.Get(sender);
				string str = "·<color=#F384D7>[ELVALIN_QUEP聊天系统]</color>\n·你<{Player}>是<{Team}>\n内容: ".Replace("{Team}", Functions.TeamNameToChinese(player.Role.Team)).Replace("{Player}", EscapeRichText(player.Nickname));
				bool flag2 = arguments.Count == 0;
				if (flag2)
				{
					response = "内容刚才是被黑猫吃掉了() ?";
					result = false;
				}
				else
				{
					string str2 = string.Empty;
					// Each word gets a trailing space, so arguments "hi" and "all" become "hi all
					// ".
					foreach (string item in arguments)
					{
						str2 = str2 + item + " ";
					}
					str += "\n·<color=#F384D7>" + EscapeRichText(str2) + "</color>";
					UserRecord.TextDataVar = UserRecord.TextDataVar + str + "\n\n";
					Map.ShowHint(UserRecord.TextDataVar, 5f);
					// Runs just after the 5-second hint ends. Because TextDataVar is shared,
					// messages sent within that window are shown together.
					Timing.CallDelayed(5.1f, delegate ()
					{
						UserRecord.TextDataVar = UserRecord.TextDataVar.Replace(str + "\n\n", "\n\n\n");
						GetHint.DelHint(str + "\n");
						GetHint.DelHint(UserRecord.TextDataVar + "\n");
					});
					response = "消息聊天已收集";
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces &lt; and &gt; with full-width ＜ and ＞ so player text cannot open or close
		/// rich-text tags. Null becomes an empty string.
		/// </summary>
		private static string EscapeRichText(string text)
		{
			return (text ?? string.Empty).Replace("<", "＜").Replace(">", "＞");
		}
	}
}
