/*
 * Redraws the server-wide chat hint without one expired message, working from the accumulated text
 * in UserRecord.TextDataVar.
 */
using Exiled.API.Features;

namespace IXLABEX
{
    public static class GetHint
    {
        /// <summary>
        /// 去掉过期的聊天：所有玩家看到去掉它的聊天栈5秒，只剩空行时不显示并清空聊天栈
        /// </summary>
        public static void DelHint(string text)
        {
            if (UserRecord.TextDataVar.Trim() == string.Empty) UserRecord.TextDataVar = string.Empty;
            // Replace removes every occurrence, so a message that was sent twice leaves the hint
            // in one call.
            string hint = UserRecord.TextDataVar.Replace(text, string.Empty);
            Map.ShowHint(hint.Trim() == string.Empty ? string.Empty : hint, 5f);
        }
    }
}
