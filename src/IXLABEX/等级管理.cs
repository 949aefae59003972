/*
 * Grants experience through UserRecord.AddExp. A verified player gets 1, a dying player 3, and a
 * killer 10 plus another 15 when the victim was on the SCP team. Verification also sets the
 * display-name prefix from the stored level. Register subscribes only when LevelEnabled is on, and
 * UnRegister removes the handlers under UseLevel.
 */
using Exiled.Events.EventArgs;

namespace IXLABEX
{
	public class 等级管理
	{
		public bool UseLevel = false;

		public static 等级管理 等级 = new 等级管理();

		public void PlayerVerified(VerifiedEventArgs ev)
		{
			UserRecord userRecord = UserRecord.UserRecordList.Find((UserRecord r) => r.UserID == ev.Player.UserId);
			bool flag = userRecord != null;
			if (flag)
			{
				userRecord.AddExp = 1;
				ev.Player.DisplayNickname = string.Format("<color=#00FF00><b>[</b><color=#1e90ff>{0}</color><b>]</b></color> {1}", userRecord.Level, ev.Player.Nickname);
			}
		}

		public void PlayerDie(DiedEventArgs ev)
		{
			// Any exception is swallowed, so a failure while handling the target also skips the
			// killer's award.
			try
			{
				// The host is excluded on both sides, so its deaths and kills grant nothing.
				bool flag = ev.Target != null && !ev.Target.IsHost;
				if (flag)
				{
					UserRecord userRecord = UserRecord.UserRecordList.Find((UserRecord r) => r.UserID == ev.Target.UserId);
					bool flag2 = userRecord != null;
					if (flag2)
					{
						userRecord.AddExp = 3;
					}
				}
				bool flag3 = ev.Killer != null && !ev.Killer.IsHost;
				if (flag3)
				{
					UserRecord userRecord2 = UserRecord.UserRecordList.Find((UserRecord r) => r.UserID == ev.Killer.UserId);
					bool flag4 = userRecord2 != null;
					if (flag4)
					{
						userRecord2.AddExp = 10;
						// For an SCP victim the killer's record receives two separate AddExp
						// assignments, 10 and then 15.
						bool flag5 = ev.Target.Role.Team == Team.SCP;
						if (flag5)
						{
							userRecord2.AddExp = 15;
						}
					}
				}
			}
			catch
			{
			}
		}

		public void Register(ELVALIN_Config Config)
		{
			this.UseLevel = Config.LevelEnabled;
			bool flag = this.UseLevel;
			if (flag)
			{
				Exiled.Events.Handlers.Player.Verified += this.PlayerVerified;
				Exiled.Events.Handlers.Player.Died += this.PlayerDie;
			}
		}

		public void UnRegister()
		{
			bool flag = this.UseLevel;
			if (flag)
			{
				Exiled.Events.Handlers.Player.Verified -= this.PlayerVerified;
				Exiled.Events.Handlers.Player.Died -= this.PlayerDie;
			}
		}
	}
}
