/*
 * Awards points (JF) on stored user records. A player gets 1 point each time they are verified,
 * and on each Dying event the killer gets 10, plus 15 more when the victim is on the SCP team.
 * Register subscribes both handlers only when the 积分 config is on, and UnRegister removes them
 * under UseJF.
 */
using Exiled.Events.EventArgs;

namespace IXLABEX
{
	public class 积分管理
	{
		public bool UseJF = false;

		public static 积分管理 积分 = new 积分管理();

		public void Register(ELVALIN_Config Config)
		{
			this.UseJF = Config.积分;
			bool flag = this.UseJF;
			if (flag)
			{
				Exiled.Events.Handlers.Player.Verified += this.PlayerVerified;
				Exiled.Events.Handlers.Player.Dying += this.Dying;
			}
		}

		public void UnRegister()
		{
			bool flag = this.UseJF;
			if (flag)
			{
				Exiled.Events.Handlers.Player.Verified -= this.PlayerVerified;
				Exiled.Events.Handlers.Player.Dying -= this.Dying;
			}
		}

		public void PlayerVerified(VerifiedEventArgs ev)
		{
			UserRecord userRecord = UserRecord.UserRecordList.Find((UserRecord r) => r.UserID == ev.Player.UserId);
			bool flag = userRecord != null;
			if (flag)
			{
				userRecord.JF++;
			}
		}

		public void Dying(DyingEventArgs ev)
		{
			// With no killer the lookup compares each UserID against null.
			UserRecord userRecord = UserRecord.UserRecordList.Find((UserRecord r) => r.UserID == ev.Killer?.UserId);
			bool flag = userRecord != null;
			if (flag)
			{
				userRecord.JF += 10;
				// Example: killing an SCP gives the killer 10 + 15 = 25 points.
				bool flag2 = ev.Target.Role.Team == Team.SCP;
				if (flag2)
				{
					userRecord.JF += 15;
				}
			}
		}
	}
}
