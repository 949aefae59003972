/*
 * Keeps a single shared ELVALIN whose ELVALIN_List is edited through ELVALIN_Commands, where
 * removing an entry returns whether it was in the list along with a matching message.
 */
using System.Collections.Generic;

namespace IXLABEX
{
    public class ELVALIN
    {
        public static ELVALIN YZHplugin = new ELVALIN();
        public List<ELVALIN> ELVALIN_List = new List<ELVALIN>();
    }

    public static class ELVALIN_Commands
    {
        /// <summary>
        /// 从 ELVALIN_List 中移除
        /// </summary>
        public static bool 测试(ELVALIN entry, out string message)
        {
            bool flag = ELVALIN.YZHplugin.ELVALIN_List.Remove(entry);
            message = flag ? "已移除" : "不在列表中";
            return flag;
        }
    }
}
