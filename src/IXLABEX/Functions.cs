/*
 * Shared helpers used by the plugin's handlers. Three switch tables turn game enums into Chinese
 * display labels, with "未知" for anything unlisted. Other helpers write per-player SessionVariables
 * for score and badge, change a player's scale and resend their network object to each client,
 * remove items after a delay, and show hints or broadcasts. TextToPlayerHintInSAY accumulates
 * lines in the static UserRecord.TextDataVar so that close calls appear together in one
 * server-wide hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using Exiled.API.Extensions;
using Exiled.API.Features;
using MEC;
using RemoteAdmin;

using Random = System.Random;

namespace IXLABEX
{
	public static class Functions
	{
		/// <summary>
		/// Maps a Team to its display label; unlisted teams return "未知".
		/// </summary>
		public static string TeamNameToChinese(Team TeamName)
		{
			string result;
			switch (TeamName)
			{
				case Team.CDP:
					result = "DBOY";
					break;
				case Team.CHI:
					result = "混沌分裂者";
					break;
				case Team.MTF:
					result = "九尾狐";
					break;
				case Team.RIP:
					result = "观察者";
					break;
				case Team.RSC:
					result = "科研";
					break;
				case Team.SCP:
					result = "SCP";
					break;
				case Team.TUT:
					result = "教程班";
					break;
				default:
					result = "未知";
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps an ItemType to a short display label; None and any unlisted item both return "未知".
		/// </summary>
		public static string ItemNameToChinese(ItemType ItemType)
		{
			string result;
			switch (ItemType)
			{
				case ItemType.Adrenaline:
					result = "肾上腺素";
					break;
				case ItemType.Ammo12gauge:
					result = "12号弹";
					break;
				case ItemType.Ammo44cal:
					result = ".44cal";
					break;
				case ItemType.Ammo556x45:
					result = "5.56";
					break;
				case ItemType.Ammo762x39:
					result = "7.62";
					break;
				case ItemType.Ammo9x19:
					result = "9mm";
					break;
				case ItemType.ArmorCombat:
					result = "战斗服";
					break;
				case ItemType.ArmorHeavy:
					result = "重型防护服";
					break;
				case ItemType.ArmorLight:
					result = "轻装甲服";
					break;
				case ItemType.Coin:
					result = "防火硬币";
					break;
				case ItemType.Flashlight:
					result = "手电筒";
					break;
				case ItemType.GrenadeFlash:
					result = "闪光雷";
					break;
				case ItemType.GrenadeHE:
					result = "破片";
					break;
				case ItemType.GunAK:
					result = "AK";
					break;
				case ItemType.GunCOM15:
					result = "COM-15";
					break;
				case ItemType.GunCOM18:
					result = "58";
					break;
				case ItemType.GunCrossvec:
					result = "Crossvec";
					break;
				case ItemType.GunE11SR:
					result = "E11";
					break;
				case ItemType.GunFSP9:
					result = "FSP9";
					break;
				case ItemType.GunLogicer:
					result = "W1850";
					break;
				case ItemType.GunRevolver:
					result = "44";
					break;
				case ItemType.GunShotgun:
					result = "12号";
					break;
				case ItemType.KeycardChaosInsurgency:
					result = "混沌卡";
					break;
				case ItemType.KeycardContainmentEngineer:
					result = "工程师卡";
					break;
				case ItemType.KeycardFacilityManager:
					result = "管理卡";
					break;
				case ItemType.KeycardGuard:
					result = "黄卡";
					break;
				case ItemType.KeycardJanitor:
					result = "清洁卡";
					break;
				case ItemType.KeycardNTFCommander:
					result = "队长卡";
					break;
				case ItemType.KeycardNTFLieutenant:
					result = "高级卡";
					break;
				case ItemType.KeycardNTFOfficer:
					result = "九尾狐卡";
					break;
				case ItemType.KeycardO5:
					result = "O5卡";
					break;
				case ItemType.KeycardResearchCoordinator:
					result = "主管卡";
					break;
				case ItemType.KeycardScientist:
					result = "灰卡";
					break;
				case ItemType.KeycardZoneManager:
					result = "区域卡";
					break;
				case ItemType.Medkit:
					result = "后勤";
					break;
				case ItemType.MicroHID:
					result = "微波HID";
					break;
				case ItemType.Painkillers:
					result = "药片";
					break;
				case ItemType.Radio:
					result = "对讲机";
					break;
				case ItemType.SCP018:
					result = "SCP-018";
					break;
				case ItemType.SCP207:
					result = "好消息";
					break;
				case ItemType.SCP2176:
					result = "弹头";
					break;
				case ItemType.SCP268:
					result = "绝";
					break;
				case ItemType.SCP330:
					result = "胡椒";
					break;
				case ItemType.SCP500:
					result = "SCP-500";
					break;
				case ItemType.None:
					result = "未知";
					break;
				default:
					result = "未知";
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps a RoleType to its display label; unlisted roles return "未知".
		/// </summary>
		public static string RoleNameToChinese(RoleType RoleType)
		{
			string result;
			switch (RoleType)
			{
				case RoleType.None:
					result = "无";
					break;
				case RoleType.Scp173:
					result = "SCP-173";
					break;
				case RoleType.ClassD:
					result = "DBOY";
					break;
				case RoleType.Spectator:
					result = "观察者";
					break;
				case RoleType.Scp106:
					result = "SCP-106";
					break;
				case RoleType.NtfSpecialist:
					result = "九尾狐专家";
					break;
				case RoleType.Scp049:
					result = "SCP-049";
					break;
				case RoleType.Scientist:
					result = "科研";
					break;
				case RoleType.Scp079:
					result = "SCP-079";
					break;
				case RoleType.ChaosConscript:
					result = "混沌";
					break;
				case RoleType.Scp096:
					result = "SCP-096";
					break;
				case RoleType.Scp0492:
					result = "SCP-049-2";
					break;
				case RoleType.NtfSergeant:
					result = "MTF";
					break;
				case RoleType.NtfCaptain:
					result = "九尾狐队长";
					break;
				case RoleType.NtfPrivate:
					result = "九尾狐P";
					break;
				case RoleType.Tutorial:
					result = "教程班";
					break;
				case RoleType.FacilityGuard:
					result = "保安";
					break;
				case RoleType.Scp93953:
					result = "SCP-939-53";
					break;
				case RoleType.Scp93989:
					result = "SCP-939-89";
					break;
				case RoleType.ChaosRifleman:
					result = "混沌步枪手";
					break;
				case RoleType.ChaosRepressor:
					result = "混沌压制者";
					break;
				case RoleType.ChaosMarauder:
					result = "混沌掠夺者";
					break;
				default:
					result = "未知";
					break;
			}
			return result;
		}

		public static ItemType ChooseItem()
		{
			// Next(0, 45) yields 0 to 44, which is cast directly to ItemType by its numeric value.
			return (ItemType)new Random().Next(0, 45);
		}

		/// <summary>
		/// Overwrites the "游戏计分" session value with Score, removing first because Add throws on an
		/// existing key.
		/// </summary>
		public static void SetScore(Player sPlayer, int Score = 1)
		{
			bool flag = sPlayer.SessionVariables.ContainsKey("游戏计分");
			if (flag)
			{
				sPlayer.SessionVariables.Remove("游戏计分");
				sPlayer.SessionVariables.Add("游戏计分", Score);
			}
			else
			{
				sPlayer.SessionVariables.Add("游戏计分", Score);
			}
		}

		/// <summary>
		/// Stores Badge under "玛卡巴卡" and Color under "琪魔卡图娜", replacing old values, then applies
		/// both to the visible rank; both branches end with the same two keys set.
		/// </summary>
		public static void ResetBadge(Player sPlayer, string Badge = "", string Color = "white")
		{
			bool flag = sPlayer.SessionVariables.ContainsKey("玛卡巴卡");
			if (flag)
			{
				sPlayer.SessionVariables.Remove("玛卡巴卡");
				sPlayer.SessionVariables.Add("玛卡巴卡", Badge);
				bool flag2 = sPlayer.SessionVariables.ContainsKey("琪魔卡图娜");
				if (flag2)
				{
					sPlayer.SessionVariables.Remove("琪魔卡图娜");
					sPlayer.SessionVariables.Add("琪魔卡图娜", Color);
				}
				else
				{
					sPlayer.SessionVariables.Add("琪魔卡图娜", Color);
				}
			}
			else
			{
				sPlayer.SessionVariables.Add("玛卡巴卡", Badge);
				bool flag3 = sPlayer.SessionVariables.ContainsKey("琪魔卡图娜");
				if (flag3)
				{
					sPlayer.SessionVariables.Remove("琪魔卡图娜");
					sPlayer.SessionVariables.Add("琪魔卡图娜", Color);
				}
				else
				{
					sPlayer.SessionVariables.Add("琪魔卡图娜", Color);
				}
			}
			sPlayer.RankName = Badge;
			sPlayer.RankColor = Color;
		}

		/// <summary>
		/// The removal runs through CallDelayed, so it fires two seconds after the call whether or
		/// not the coroutine is still alive; the coroutine itself only waits one second.
		/// </summary>
		public static IEnumerator<float> DelayRemoveItem(Player xPlayer, ItemType ID)
		{
			Timing.CallDelayed(2f, delegate ()
			{
				// Iterates over a snapshot because RemoveItem changes the player's Items
				// collection.
				var existingItems = xPlayer.Items.ToArray();

				foreach (var item in existingItems)
				{
					if (item.Type == ID)
					{
						xPlayer.RemoveItem(item);
					}
				}
			});
			yield return Timing.WaitForSeconds(1f);
		}

		/// <summary>
		/// Sets the player's transform scale; y and z default to sentinel values meaning "use
		/// ScaleValue", so SetPlayerScale(p, 0.5f) gives (0.5, 0.5, 0.5) and SetPlayerScale(p, 1f,
		/// 2f) gives (1, 2, 1). Any failure is logged rather than thrown.
		/// </summary>
		public static void SetPlayerScale(Player ply, float ScaleValue, float y = 123.45f, float z = 789.01f)
		{
			try
			{
				NetworkIdentity networkIdentity = ply.GameObject.GetComponent<NetworkIdentity>();
				bool flag = y == 123.45f;
				if (flag)
				{
					y = ScaleValue;
				}
				bool flag2 = z == 789.01f;
				if (flag2)
				{
					z = ScaleValue;
				}
				ply.GameObject.transform.localScale = new Vector3(ScaleValue, y, z);
				// Scale is not synced on its own, so each client is told to destroy and then
				// respawn the player's object, which carries the new scale.
				foreach (GameObject gameObject in PlayerManager.players)
				{
					NetworkConnection connectionToClient = gameObject.GetComponent<NetworkIdentity>().connectionToClient;
					// The player's own client is not sent the destroy message and only receives
					// the respawn.
					bool flag3 = gameObject != ply.GameObject;
					if (flag3)
					{
						connectionToClient.Send(new ObjectDestroyMessage { netId = networkIdentity.netId }, 0);
					}
					object[] parameters = new object[]
					{
						networkIdentity,
						connectionToClient
					};
					// SendSpawnMessage is invoked by name through reflection with the identity and
					// the target connection.
					typeof(NetworkServer).InvokeStaticMethod("SendSpawnMessage", parameters);
				}
				Log.Info(string.Format("Pname=[{0}] PscallValue=[{1}]  PyValue==[{2}]  PzValue==[{3}]",
					ply.Nickname,
					ScaleValue,
					y,
					z));
			}
			catch (Exception e)
			{
				Log.Error(string.Format("设置 {0} 大小失败： {1}", ply.Nickname, e));
			}
		}


        /// <summary>
        /// Appends text as a new line to the shared buffer and shows the whole buffer as a hint to
        /// everyone for time seconds.
        /// </summary>
        public static void TextToPlayerHintInSAY(string text, float time)
        {

            UserRecord.TextDataVar = UserRecord.TextDataVar + text + "\n";

            Map.ShowHint(UserRecord.TextDataVar, time);
            // Each call schedules its own clear, so the earliest pending timer empties the buffer
            // even if later calls added lines after it.
            Timing.CallDelayed(time + 0.1f, delegate ()
            {
                UserRecord.TextDataVar = string.Empty;
            });

        }




        /// <summary>
        /// A null or empty message clears current broadcasts; otherwise broadcasts Msg to all
        /// players for nTime seconds.
        /// </summary>
        public static void Broadcast(string Msg, ushort nTime = 3, bool Mob = false)
		{
			bool flag = Msg == null || Msg == string.Empty;
			if (flag)
			{
				Map.ClearBroadcasts();
			}
			else
			{
				Map.Broadcast(nTime, Msg, global::Broadcast.BroadcastFlags.Normal, false);
			}
		}
	
	}
}
