/*
 * Keeps a locked list of which player holds which custom role, each entry with display text and an
 * OnlyAlive flag. Adding a role also attaches this class's Died and Destroying handlers, both of
 * which remove every role of that player. Queries count an OnlyAlive entry only while Player.Get
 * still finds its user.
 */
using Exiled.API.Features;
using System.Collections.Generic;

namespace IXLABEX
{
    /// <summary>
    /// 自定义角色：哪个玩家是哪个角色
    /// </summary>
    public static class SCP_Role
    {
        public enum RoleName
        {
            燕双鹰,
            保安队长,
            SCP035,
            SCP1048
        }

        class RoleEntry
        {
            public string UserId;
            public RoleName Name;
            public string Text;
            public bool OnlyAlive;
        }

        static readonly List<RoleEntry> Roles = new List<RoleEntry>();

        public static void AddRole(string userId, RoleName roleName, string text, bool onlyAlive)
        {
            lock (Roles) Roles.Add(new RoleEntry { UserId = userId, Name = roleName, Text = text, OnlyAlive = onlyAlive });
            // 玩家死亡或离开时角色结束，复活不会带回：排在各角色自己的死亡事件之后
            Exiled.Events.Handlers.Player.Died -= Died;
            // Unsubscribing before subscribing keeps exactly one subscription however many roles
            // are added, and moves it after every handler attached earlier.
            Exiled.Events.Handlers.Player.Died += Died;
            Exiled.Events.Handlers.Player.Destroying -= Left;
            Exiled.Events.Handlers.Player.Destroying += Left;
        }

        static void Died(Exiled.Events.EventArgs.DiedEventArgs ev) => DelRoleByPlayer(ev.Target.UserId);

        static void Left(Exiled.Events.EventArgs.DestroyingEventArgs ev) => DelRoleByPlayer(ev.Player.UserId);

        public static void DelRoleByPlayer(string userId)
        {
            // Removes all of the user's entries, whatever the role; an unknown id changes nothing.
            lock (Roles) Roles.RemoveAll(x => x.UserId == userId);
        }

        /// <summary>
        /// 角色只在玩家在服务器内时算数(OnlyAlive)；死亡时由Died结束，死亡事件里仍算数
        /// </summary>
        static bool Counts(RoleEntry entry)
        {
            return !entry.OnlyAlive || Player.Get(entry.UserId) != null;
        }

        static bool Any(System.Predicate<RoleEntry> match)
        {
            // The match is checked first, so Counts only runs for matching entries; an entry that
            // matches but no longer counts gives false.
            lock (Roles) return Roles.Exists(x => match(x) && Counts(x));
        }

        public static bool IsRole(string userId) => Any(x => x.UserId == userId);

        public static bool IsRole(RoleName roleName) => Any(x => x.Name == roleName);

        public static bool IsRole(string userId, RoleName roleName) => Any(x => x.UserId == userId && x.Name == roleName);
    }
}
