/*
 * Shared helpers: one shows a player a hint whose first line is the role name and second line the
 * given text, and one bundles an attacker and a target into a record.
 */
using Exiled.API.Features;

namespace IXLABEX
{
    public static class Common
    {
        public static void SendHintSCP(string roleName, Player player, string text, float time)
        {
            player.ShowHint(roleName + "\n" + text, time);
        }

        public static class PlayerHelper
        {
            public class DefaultEntry
            {
                public Player Killer;
                public Player Target;
            }

            public static DefaultEntry SetDefaultPlayer(Player attacker, Player target)
            {
                return new DefaultEntry { Killer = attacker, Target = target };
            }
        }
    }
}
