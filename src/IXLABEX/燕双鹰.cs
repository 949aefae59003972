/*
 * Turns one player of an incoming Nine-Tailed Fox respawn wave into the 燕双鹰 role, then changes
 * combat, reloads, item switches and pickups for that role through Exiled event handlers. Register
 * reads the config and subscribes the handlers, and UnRegister removes them under the same 启用燕双鹰
 * check, so that flag must not change between the two calls. Per-round state lives on the shared
 * Instance. 燕双鹰回合开始 gates every handler except the respawn one, and elvalin_Count caps automatic
 * creations at two until ResetScp2Eagle clears both on WaitingForPlayers. CreateScp2Eagle can also
 * be called directly and sets the same round flag.
 */
using Exiled.API.Extensions;
using Exiled.API.Features;
using Exiled.API.Features.Items;
using Exiled.Events.EventArgs;
using System;
using System.Linq;

namespace IXLABEX
{
	public class 燕双鹰
	{
		/// <summary>
		/// Config toggle that Register overwrites. When it is false no handler is subscribed and
		/// CreateScp2Eagle refuses every player.
		/// </summary>
		private bool 启用燕双鹰 = true;

		/// <summary>
		/// Set once a 燕双鹰 exists this round. The hurting, died, reloading, item-change and pickup
		/// handlers do nothing while it is false.
		/// </summary>
		private bool 燕双鹰回合开始;

		/// <summary>
		/// Minimum number of connected players before a respawn may create one, compared against
		/// the Player.List count.
		/// </summary>
		private int 燕双鹰数量 = 1;

		/// <summary>
		/// Automatic creations this round. Respawn creation stops at 2, and Player_Died clears the
		/// round flag only while this is below 2.
		/// </summary>
		private int elvalin_Count;

		/// <summary>
		/// Single static instance, so the fields above act as shared per-round state for everything
		/// that goes through it.
		/// </summary>
		public static 燕双鹰 Instance = new 燕双鹰();

		/// <summary>
		/// Subscribed to WaitingForPlayers, so each round starts with zero creations and the flag
		/// cleared, while the config-derived fields keep their values.
		/// </summary>
		public void ResetScp2Eagle()
		{
			elvalin_Count = 0;
			燕双鹰回合开始 = false;
		}

		/// <summary>
		/// Fires only for NTF waves, and only when no 燕双鹰 is currently assigned, the round flag is
		/// false and fewer than 2 have been created. Example: with 燕双鹰数量 = 1 and 3 players online,
		/// the first NTF wave raises the count to 1 and converts one random player from that wave.
		/// </summary>
		private void OnRespawningTeam(RespawningTeamEventArgs ev)
		{
			bool flag = ev.NextKnownTeam == Respawning.SpawnableTeamType.NineTailedFox;
			if (flag)
			{
				bool flag2 = 启用燕双鹰;
				if (flag2)
				{
					bool flag3 = !SCP_Role.IsRole(SCP_Role.RoleName.燕双鹰) && !燕双鹰回合开始 && elvalin_Count < 2;
					if (flag3)
					{
						bool flag4 = Player.List.Count() >= 燕双鹰数量;
						if (flag4)
						{
							// The count rises before CreateScp2Eagle runs, so it counts attempts
							// even when that call returns false.
							elvalin_Count++;
							Player player = RandomElement.RandomItem(ev.Players);
							CreateScp2Eagle(player);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false and changes nothing when disabled or when the player already holds an
		/// SCP_Role role. Otherwise it forces NTF captain (only if not already one), sets the round
		/// flag, replaces the role record and shows the hint, rank and broadcast. It does not touch
		/// elvalin_Count, so direct calls don't count toward the limit of two.
		/// </summary>
		public bool CreateScp2Eagle(Player player)
		{
			bool flag = 启用燕双鹰 && !SCP_Role.IsRole(player.UserId);
			bool result;
			if (flag)
			{
				bool flag2 = player.Role.Type != RoleType.NtfCaptain;
				if (flag2)
				{
					player.SetRole(RoleType.NtfCaptain, Exiled.API.Enums.SpawnReason.ForceClass, false);
				}
				燕双鹰回合开始 = true;
				string 燕双鹰提示语 = "<color=#2959FF>\n欢迎加入本服最强战斗双鹰燕双鹰</color>\n\n<color=#2959FF>血量白银\n速度超必杀\n伤害5000%  生存350%\n特殊行动：5000%成功\n失误75%</color>\n有任务可以先痛跑掌握方向\n杀伤注意魔王大魔王\n消灭一切挡道的,颈枕上";
				// The player's existing role record is removed before the 燕双鹰 one is added.
				SCP_Role.DelRoleByPlayer(player.UserId);
				SCP_Role.AddRole(player.UserId, SCP_Role.RoleName.燕双鹰, 燕双鹰提示语, true);
				Common.SendHintSCP(SCP_Role.RoleName.燕双鹰.ToString(), player, "·<color=#2959FF>你</color>是<color=#2959FF>燕双鹰</color>·", 6);
				player.RankName = SCP_Role.RoleName.燕双鹰.ToString();
				player.RankColor = "#2959FF";
				// Clearing first keeps the 10-second intro from waiting behind earlier broadcasts.
				player.ClearBroadcasts();
				player.Broadcast(10, 燕双鹰提示语, Broadcast.BroadcastFlags.Normal, false);
				Cassie.Message("Chaos insurgency Has been respawned", false, false, false);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Damage is adjusted only when both sides resolve through SetDefaultPlayer and the round
		/// flag is set. Self-damage skips both two-sided rules but still reaches the environmental
		/// check below.
		/// </summary>
		private void Player_Hurting(HurtingEventArgs ev)
		{
			bool flag = ev != null;
			if (flag)
			{
				Common.PlayerHelper.DefaultEntry defaultEntry = Common.PlayerHelper.SetDefaultPlayer(ev.Attacker, ev.Target);
				bool flag2 = defaultEntry.Target != null && defaultEntry.Killer != null;
				if (flag2)
				{
					bool flag3 = 启用燕双鹰 && 燕双鹰回合开始;
					if (flag3)
					{
						bool flag4 = defaultEntry.Killer != defaultEntry.Target;
						if (flag4)
						{
							bool flag5 = SCP_Role.IsRole(defaultEntry.Target.UserId, SCP_Role.RoleName.燕双鹰);
							if (flag5)
							{
								bool isScp = defaultEntry.Killer.IsScp;
								if (isScp)
								{
									// A -1 amount is capped like any large hit. Example: an SCP
									// hit of 120 becomes 50, a hit of 30 is unchanged, and the SCP
									// loses 10 HP either way.
									bool flag6 = ev.Amount > 50f || ev.Amount == -1f;
									if (flag6)
									{
										ev.Amount = 50f;
									}
									defaultEntry.Killer.Health -= 10f;
									defaultEntry.Killer.ShowHint("·<color=red>双鹰</color>对<color=red>九头蛇</color>犯事/抽搐<color=red>10</color>HP·", 1f);
								}
								else
								{
									// Non-SCP attackers from another team, except Scientists, deal
									// 30% (100 becomes 30) and lose 2 HP.
									bool flag7 = defaultEntry.Target.Role.Team != defaultEntry.Killer.Role.Team && defaultEntry.Killer.Role.Type != RoleType.Scientist;
									if (flag7)
									{
										ev.Amount *= 0.3f;
										defaultEntry.Killer.Health -= 2f;
										defaultEntry.Killer.ShowHint("·<color=red>双鹰</color>对<color=red>九头蛇</color>犯事/抽搐<color=red>10</color>HP·", 1f);
									}
								}
							}
							// Outgoing damage from a 燕双鹰 attacker.
							bool flag8 = SCP_Role.IsRole(defaultEntry.Killer.UserId, SCP_Role.RoleName.燕双鹰) && defaultEntry.Target != defaultEntry.Killer;
							if (flag8)
							{
								bool flag9 = defaultEntry.Killer.CurrentItem != null && defaultEntry.Killer.CurrentItem.Type == ItemType.GunCOM18;
								if (flag9)
								{
									// Range(int, int) excludes the upper bound, so the roll is
									// 0–99 and 70–99 is a 30% chance of 200 damage; otherwise the
									// hit is a flat 35.
									bool flag10 = UnityEngine.Random.Range(0, 100) >= 70;
									if (flag10)
									{
										ev.Amount = 200f;
										defaultEntry.Target.ShowHint("遇到1心斗最可怕的事情发生了!!!!!1<color=red>绝杀</color>", 1f);
										defaultEntry.Killer.ShowHint("!!!!!!!!!!!!!!!离谱!!!!!!!!!!!!!!!", 1f);
									}
									else
									{
										ev.Amount = 35f;
									}
								}
								else
								{
									// Any other weapon deals 1.5 times damage, so 40 becomes 60.
									ev.Amount *= 1.5f;
								}
							}
						}
						// Also runs for self-damage. It cancels any hit whose handler log text
						// contains "blackout" or "methanelethal", ignoring case.
						bool flag11 = SCP_Role.IsRole(defaultEntry.Target.UserId, SCP_Role.RoleName.燕双鹰);
						if (flag11)
						{
							bool flag12 = ev.Handler.Base.ServerLogsText.ToLower().IndexOf("blackout") != -1;
							if (flag12)
							{
								ev.IsAllowed = false;
							}
							bool flag13 = ev.Handler.Base.ServerLogsText.ToLower().IndexOf("methanelethal") != -1;
							if (flag13)
							{
								ev.IsAllowed = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the rank through 乔碧萝.Instance.SetRank and announces the death for 5 seconds.
		/// Below two creations the round flag is cleared so a later NTF wave can create another.
		/// After the second, the flag stays set and the other handlers stay active for the rest of
		/// the round.
		/// </summary>
		private void Player_Died(DiedEventArgs ev)
		{
			bool flag = 启用燕双鹰 && 燕双鹰回合开始;
			if (flag)
			{
				bool flag2 = SCP_Role.IsRole(ev.Target.UserId, SCP_Role.RoleName.燕双鹰);
				if (flag2)
				{
					乔碧萝.Instance.SetRank(string.Empty, string.Empty, ev.Target);
					Map.Broadcast(5, "<color=#2959FF>伟大的战斗<color=#2959FF>双鹰</color>死在了这里</color>", Broadcast.BroadcastFlags.Normal, false);
					bool flag3 = elvalin_Count < 2;
					if (flag3)
					{
						燕双鹰回合开始 = false;
					}
				}
			}
		}

		/// <summary>
		/// For a 燕双鹰 holding a COM18, the normal reload is always cancelled. When the magazine is
		/// not full, a reload request is sent to the player's own connection and the magazine is
		/// set straight to MaxAmmo.
		/// </summary>
		private void OnReloadingWeapon(ReloadingWeaponEventArgs ev)
		{
			bool flag = 启用燕双鹰 && 燕双鹰回合开始;
			if (flag)
			{
				bool flag2 = SCP_Role.IsRole(ev.Player.UserId, SCP_Role.RoleName.燕双鹰);
				if (flag2)
				{
					bool flag3 = ev.Player.CurrentItem.Type == ItemType.GunCOM18;
					if (flag3)
					{
						ev.IsAllowed = false;
						bool flag5 = GetFirearm(ev.Player.CurrentItem).Ammo != GetFirearm(ev.Player.CurrentItem).MaxAmmo;
						if (flag5)
						{
							ev.Player.Connection.Send(new InventorySystem.Items.Firearms.BasicMessages.RequestMessage(ev.Firearm.Serial, InventorySystem.Items.Firearms.BasicMessages.RequestType.Reload), 0);
							GetFirearm(ev.Player.CurrentItem).Ammo = GetFirearm(ev.Player.CurrentItem).MaxAmmo;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null for items that are not firearms. It is used here only after the COM18
		/// check.
		/// </summary>
		private Firearm GetFirearm(Item item)
		{
			return item as Firearm;
		}

		/// <summary>
		/// Shows a 3-second hint when a 燕双鹰 switches to a COM18. A null NewItem (empty hand) is
		/// ignored.
		/// </summary>
		private void OnChangingItem(ChangingItemEventArgs ev)
		{
			bool flag = 启用燕双鹰 && 燕双鹰回合开始;
			if (flag)
			{
				bool flag2 = SCP_Role.IsRole(ev.Player.UserId, SCP_Role.RoleName.燕双鹰);
				if (flag2)
				{
					bool flag3 = ev.NewItem != null && ev.NewItem.Type == ItemType.GunCOM18;
					if (flag3)
					{
						ev.Player.ShowHint("你已装备内饰的震荡手雷:\n<size=25><color=#F47125>只有第一次拉栓的时候弹药是不会消失\n子弹打完的伤害是随机的!</color></size>", 3f);
					}
				}
			}
		}

		/// <summary>
		/// Blocks every pickup of an item type that IsMedical reports as medical, for a 燕双鹰 only.
		/// </summary>
		private void OnPickingUpItem(PickingUpItemEventArgs ev)
		{
			bool flag = 启用燕双鹰 && 燕双鹰回合开始;
			if (flag)
			{
				bool flag2 = SCP_Role.IsRole(ev.Player.UserId, SCP_Role.RoleName.燕双鹰);
				if (flag2)
				{
					bool flag3 = ev.Pickup.Type.IsMedical();
					if (flag3)
					{
						ev.IsAllowed = false;
						ev.Player.ShowHint("你不需要捡医疗品,你拿这手雷足矣通灵! 建个裙Tel: 123456789再点进聊天群获取临时加群链接再加Q", 3f);
					}
				}
			}
		}

		/// <summary>
		/// Both config values are copied before subscribing. 燕双鹰数量 is still read even when the
		/// feature is off.
		/// </summary>
		public void Register(ELVALIN_Config Config)
		{
			this.启用燕双鹰 = Config.启用燕双鹰;
			this.燕双鹰数量 = Config.燕双鹰数量;
			bool flag = this.启用燕双鹰;
			if (flag)
			{
				Exiled.Events.Handlers.Server.WaitingForPlayers += this.ResetScp2Eagle;
				Exiled.Events.Handlers.Server.RespawningTeam += this.OnRespawningTeam;
				Exiled.Events.Handlers.Player.Hurting += this.Player_Hurting;
				Exiled.Events.Handlers.Player.Died += this.Player_Died;
				Exiled.Events.Handlers.Player.PickingUpItem += this.OnPickingUpItem;
				Exiled.Events.Handlers.Player.ReloadingWeapon += this.OnReloadingWeapon;
				Exiled.Events.Handlers.Player.ChangingItem += this.OnChangingItem;
			}
		}

		/// <summary>
		/// Reads the current flag, so it removes exactly what Register added only if 启用燕双鹰 was not
		/// changed in between.
		/// </summary>
		public void UnRegister()
		{
			bool flag = this.启用燕双鹰;
			if (flag)
			{
				Exiled.Events.Handlers.Server.WaitingForPlayers -= this.ResetScp2Eagle;
				Exiled.Events.Handlers.Server.RespawningTeam -= this.OnRespawningTeam;
				Exiled.Events.Handlers.Player.Hurting -= this.Player_Hurting;
				Exiled.Events.Handlers.Player.Died -= this.Player_Died;
				Exiled.Events.Handlers.Player.PickingUpItem -= this.OnPickingUpItem;
				Exiled.Events.Handlers.Player.ReloadingWeapon -= this.OnReloadingWeapon;
				Exiled.Events.Handlers.Player.ChangingItem -= this.OnChangingItem;
			}
		}
	}
}
