/*
 * Keeps every known player's record in a static list loaded from 积分.yml when the class is first
 * used, one tab-separated line per record in ToString's field order. GetUser finds or creates a
 * record and refreshes its address, nickname and server address. The Set helpers change one field
 * of an existing record and rewrite the whole file, and LeaveUser rewrites it when the user is
 * known. SaveAllUser also queues the text of matching records in PostList.
 */
using Exiled.API.Features;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXLABEX
{
    /// <summary>
    /// 玩家记录：等级、积分、经验、称号，存于服务器目录的 积分.yml，一行一条(制表符分隔)；只有UserId的一行是新玩家
    /// </summary>
    public class UserRecord
    {
        public const string FileName = "积分.yml";

        public static Plugins ELVALINPlugin;
        /// <summary>
        /// Runs in the static initializer: a missing file gives an empty list, and a bad number in
        /// the file throws the first time the class is touched.
        /// </summary>
        public static List<UserRecord> UserRecordList = Load();
        public static string TextDataVar = string.Empty;
        public static readonly string[] FMoreColor = { "pink", "red", "brown", "silver", "light_green", "crimson", "cyan", "aqua", "deep_pink",
            "tomato", "yellow", "magenta", "blue_green", "orange", "lime", "green", "emerald", "carmine", "nickel", "mint", "army_green", "pumpkin" };
        public static List<string> PostList = new List<string>();

        public string UserID = string.Empty;
        public string NickName = string.Empty;
        public string IP = string.Empty;
        public string ServerIP = string.Empty;
        public int Level = 1;
        public int JF = 0;
        public int Experience = 0;
        public string RankName = string.Empty;
        public string RankColor = string.Empty;
        /// <summary>
        /// -1 means off; SetMoreColor stores 0 for on.
        /// </summary>
        public int CanMoreColor = -1;

        /// <summary>
        /// 加经验：经验满 等级×100 升一级
        /// </summary>
        public int AddExp
        {
            set
            {
                // Experience is a running total compared with Level×100. For example, from level 1
                // with 0 experience, adding 250 passes 100 and 200 and stops at level 3, since 250
                // is below 300.
                Experience += value;
                while (Experience >= Level * 100) Level++;
            }
        }

        public override string ToString()
        {
            // The field order must match the indices Load reads back.
            return string.Join("\t", UserID, NickName, IP, ServerIP, Level, JF, Experience, RankName, RankColor, CanMoreColor);
        }

        public static List<UserRecord> Load()
        {
            List<UserRecord> list = new List<UserRecord>();
            if (!File.Exists(FileName)) return list;
            foreach (string line in File.ReadAllLines(FileName))
            {
                string[] s = line.Split('\t');
                // Lines with a blank first field are skipped.
                if (s[0].Trim() == string.Empty) continue;
                // A line with fewer than ten fields, such as a bare UserId, becomes a new-player
                // record with default values and this server's address.
                UserRecord record = new UserRecord { UserID = s[0].Trim(), ServerIP = Server.IpAddress };
                if (s.Length >= 10)
                {
                    record.NickName = s[1];
                    record.IP = s[2];
                    record.ServerIP = s[3];
                    record.Level = int.Parse(s[4]);
                    record.JF = int.Parse(s[5]);
                    record.Experience = int.Parse(s[6]);
                    record.RankName = s[7];
                    record.RankColor = s[8];
                    record.CanMoreColor = int.Parse(s[9]);
                }
                list.Add(record);
            }
            return list;
        }

        static void Save()
        {
            lock (UserRecordList)
            {
                // Rewrites the whole file from the list on every call.
                File.WriteAllLines(FileName, UserRecordList.Select(x => x.ToString()));
            }
        }

        static UserRecord Find(string userId)
        {
            return UserRecordList.Find(x => x.UserID == userId);
        }

        public static UserRecord GetUser(string userId, string ip, string nickname, string serverIP)
        {
            UserRecord record = Find(userId);
            if (record == null)
            {
                // New users are added to the list but not saved until a later Save.
                record = new UserRecord { UserID = userId };
                lock (UserRecordList) UserRecordList.Add(record);
            }
            record.IP = ip;
            record.NickName = nickname;
            record.ServerIP = serverIP ?? Server.IpAddress;
            return record;
        }

        /// <summary>
        /// For an unknown user, returns false and leaves name as passed; otherwise sets it to the
        /// stored nickname.
        /// </summary>
        public static bool CheckWhite(string userId, ref string name)
        {
            UserRecord record = Find(userId);
            if (record == null) return false;
            name = record.NickName;
            return true;
        }

        public static void LeaveUser(string userId)
        {
            // Unknown users cause no write.
            if (Find(userId) != null) Save();
        }

        static bool Set(string userId, Action<UserRecord> change)
        {
            // An unknown user returns false without saving; a known user gets the change followed
            // by an immediate full save.
            UserRecord record = Find(userId);
            if (record == null) return false;
            change(record);
            Save();
            return true;
        }

        public static bool SetColor(string userId, string color) => Set(userId, x => x.RankColor = color);

        public static bool SetRank(string userId, string rankName) => Set(userId, x => x.RankName = rankName);

        public static bool SetLevel(string userId, int level) => Set(userId, x => x.Level = level);

        public static bool SetMoreColor(string userId, bool on) => Set(userId, x => x.CanMoreColor = on ? 0 : -1);

        /// <summary>
        /// 保存全部玩家，并排队等上传线程POST
        /// </summary>
        public static void SaveAllUser(string serverIP)
        {
            Save();
            lock (UserRecordList)
            {
                foreach (UserRecord record in UserRecordList)
                {
                    // A null serverIP queues every record; otherwise only records stamped with
                    // that address are queued. Each call appends again, so repeated calls queue
                    // the same records twice.
                    if (serverIP == null || record.ServerIP == serverIP) PostList.Add(record.ToString());
                }
            }
        }
    }
}
