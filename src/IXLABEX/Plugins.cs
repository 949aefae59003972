/*
 * An Exiled plugin entry point. It asks a remote server which optional features may stay on,
 * starts periodic round and upload work, and wires event handlers and feature modules. OnEnabled
 * stores the instance in UserRecord.ELVALINPlugin and calls Initialize, which runs LookUser first
 * and stops there unless the reply state is "OK". If it proceeds, it starts the RunRoundThread
 * coroutine (every 3 seconds), a background thread that drains UserRecord.PostList once per
 * second, the EventHandlers subscriptions, and each module whose Config flag is set. ShutdownThis
 * undoes these steps by reading the same Config flags, and OnDisabled then saves all user records.
 */
using Exiled.API.Features;
using MEC;
using Mirror;
using Exiled.Events.EventArgs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using UnityEngine;

using playerEnum = Exiled.API.Enums;
using Random = System.Random;
using Map = Exiled.API.Features.Map;
using Door = Exiled.API.Features.Door;

using System.Xml;
using System.Threading;

using Handlers = Exiled.Events.Handlers;

using Exiled.API.Enums;

using Exiled.Events;

namespace IXLABEX
{
    /// <summary>
    /// The plugin instance that owns the background work and subscriptions; its Config is shared
    /// through UserRecord.ELVALINPlugin, which other code reads instead of this.Config.
    /// </summary>
    public class Plugins : Plugin<ELVALIN_Config>
    {
        /// <summary>
        /// Null until Initialize passes the LookUser check; ShutdownThis treats null as "nothing
        /// was set up" and returns early.
        /// </summary>
        private EventHandlers eventHandlers; // 监听事件
        /// <summary>
        /// Set to Environment.TickCount (milliseconds since system start, which wraps to negative
        /// after about 24.9 days) on every RunRoundThread pass, so a value that stops changing
        /// means the coroutine is no longer running.
        /// </summary>
        public int RunHeartbeat = 0;

        // 插件基本信息
        private readonly string _author = "PluginAuthor";
        private readonly string _name = "IXLABEX";
        /// <summary>
        /// Exiled uses Prefix for this plugin's config section and logging prefix.
        /// </summary>
        private readonly string _prefix = "elvalin_sec";
        private readonly Version _version = new Version(1, 0, 0);
        private readonly Version _requiredExiledVersion = new Version(1, 0, 0);

        /// <summary>
        /// Thirteen item types: twelve keycards followed by Coin; readonly stops the array from
        /// being replaced but not its elements from being changed.
        /// </summary>
        public readonly ItemType[] CardItem = { ItemType.KeycardJanitor, ItemType.KeycardScientist, ItemType.KeycardResearchCoordinator,
            ItemType.KeycardZoneManager, ItemType.KeycardGuard, ItemType.KeycardNTFOfficer, ItemType.KeycardContainmentEngineer,
            ItemType.KeycardNTFLieutenant, ItemType.KeycardNTFCommander, ItemType.KeycardFacilityManager, ItemType.KeycardChaosInsurgency,
            ItemType.KeycardO5, ItemType.Coin
        };
        /// <summary>
        /// Handle of the RunRoundThread coroutine; null means none is running, which Initialize
        /// checks so it does not start a second one.
        /// </summary>
        public CoroutineHandle? doThreadRun = null;
        /// <summary>
        /// RunPostThread keeps looping only while this field refers to the running thread, so
        /// setting it to null (as ShutdownThis does) ends the loop after the current sleep.
        /// </summary>
        public Thread doThreadPost = null;
        
        public Plugins()
        {
        }
        /// <summary>
        /// Endless MEC coroutine with a 3-second period: it enforces the round time limit, records
        /// the heartbeat, then advances each known player's rank-colour cycle.
        /// </summary>
        public IEnumerator<float> RunRoundThread()
        {
            while (true)
            {
                if (Round.IsStarted)
                {
                    double roundtime = Round.ElapsedTime.TotalMinutes;
                    // The limit is in minutes; for example, with 回合超时结束时间 = 30 and 30.5 minutes
                    // elapsed, the round is forced to end.
                    if (UserRecord.ELVALINPlugin.Config.回合超时结束 && roundtime >= UserRecord.ELVALINPlugin.Config.回合超时结束时间)
                    {
                        Map.Broadcast(5, "回合结束时间已到,比赛被强制结束并判平局!");
                        // The 3-second wait gives players time to read the 5-second broadcast
                        // before roles change.
                        yield return Timing.WaitForSeconds(3f);
                        // hasScp starts false and nothing here sets it to true, so every player
                        // who is not a spectator takes the else branch and becomes a spectator.
                        bool hasScp = false;
                        foreach (Player item in Player.List)
                        {
                            if (item.Role!= RoleType.Spectator)
                            {
                                if (hasScp)
                                {
                                    hasScp = false;
                                    continue;
                                }
                                else
                                {
                                    item.SetRole(RoleType.Spectator, playerEnum.SpawnReason.ForceClass, false);
                                }
                            }
                        }
                        // With no living players left, the round is ended and counts as a draw.
                        Round.EndRound();

                    }
                }
                RunHeartbeat = System.Environment.TickCount;

                foreach (var gameObject in PlayerManager.players)
                {
                    var p = Exiled.API.Features.Player.Get(gameObject);
                    // The host entry is the server's own player object and has no user record, so
                    // it is skipped.
                    if (p == null || p.IsHost) continue;

                    try
                    {
                        // Linear search; the first record with a matching UserID is used.
                        UserRecord record = UserRecord.UserRecordList.Find(x => x.UserID == p.UserId);
                        if (record != null)
                        {
                            if (Config.RankColorEnabled)
                            {
                                // A negative CanMoreColor turns cycling off for that player; zero
                                // or more is an index into FMoreColor that moves forward one step
                                // per pass.
                                if (record.CanMoreColor >= 0)
                                {
                                    try
                                    {
                                        // Wraps around: with 4 colours, an index of 4 resets to 0,
                                        // so the player shows colour 0 and the index becomes 1.
                                        if (record.CanMoreColor >= UserRecord.FMoreColor.Length) record.CanMoreColor = 0;
                                        p.RankColor = UserRecord.FMoreColor[record.CanMoreColor];
                                    }
                                    catch
                                    {
                                        // Reached when indexing fails, for example when FMoreColor
                                        // is empty: the index resets to 0, [0] throws, and the
                                        // rank colour is cleared.
                                        p.RankColor = null;
                                    }
                                    // Advances even after a failure, so the next pass tries the
                                    // next index.
                                    record.CanMoreColor++;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure for one player is logged and does not stop the loop for the
                        // others.
                        AddLog("RunThread:" + ex.Message, "Error");
                    }
                }
                yield return Timing.WaitForSeconds(3f);
            }

        }

        /// <summary>
        /// POST上传线程：间隔1s POST上传一次
        /// </summary>
        public void RunPostThread()
        {
            // Compares against the current thread so that a replaced or cleared field stops this
            // loop without any other signal.
            while (doThreadPost == Thread.CurrentThread)
            {
                if (UserRecord.PostList.Count > 0)
                {
                    string sPostStr = UserRecord.PostList[0];
                    // The item is removed before sending, so a failed post is logged but never
                    // retried.
                    UserRecord.PostList.RemoveAt(0);
                    try
                    {
                        Post(sPostStr, 2000);
                    }
                    catch (Exception ex)
                    {
                        AddLog("RunPostThread:" + ex.Message + ",Poststring:" + sPostStr, "Error");
                    }
                }
                // Sends at most one queued item per second; a backlog of 10 takes about 10 seconds
                // to clear.
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Sends one form-encoded POST to the license endpoint and returns the response body, or an
        /// empty string when nTimeOut is 0 or less. Network errors are thrown to the caller.
        /// </summary>
        private string Post(string sPostStr, int nTimeOut)
        {
            // Null or empty input is not sent; the caller receives a fixed message instead of a
            // server reply.
            if (sPostStr == null || sPostStr == string.Empty) return "Null Post String!";
            string backstr = string.Empty;
            string sServer = Server.IpAddress + ":" + Server.Port.ToString();
            // The caller's string becomes the PostCount value, followed by the registration code
            // and name, the server address as "ip:port", and an empty ServerName.
            sPostStr = "PostCount=" + sPostStr + "&sRegCode=" + Config.RegCode + "&sRegName=" + Config.RegName + "&ServerNet=" + sServer + "&ServerName=";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://license.plugins.example/post.php");
            // HttpWebRequest.Timeout is in milliseconds and applies to GetRequestStream and
            // GetResponse; nTimeOut only decides whether the response is read.
            request.Timeout = 100;
            request.Method = "POST";
            byte[] byteArray = Encoding.UTF8.GetBytes(sPostStr);
            // ContentLength must be set before the body is written and counts UTF-8 bytes, not
            // characters; a Chinese character takes 3 bytes.
            request.ContentLength = byteArray.Length;

            Stream newStream = request.GetRequestStream();
            newStream.Write(byteArray, 0, byteArray.Length);
            // Closing the request stream completes the body before the response is requested.
            newStream.Close();

            if (nTimeOut > 0)
            {
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream str = response.GetResponseStream();
                using (StreamReader sr = new StreamReader(str, Encoding.UTF8))
                {
                    backstr = sr.ReadToEnd();
                }
            }
            return backstr;
        }

        /// <summary>
        /// Gives the item about 1 second after the call. The delayed action is scheduled separately
        /// from this coroutine, so killing the coroutine does not cancel it.
        /// </summary>
        public IEnumerator<float> PlayDelayItem(Player xPlayer, ItemType ID)
        {
            Timing.CallDelayed(1f, () =>
            {
                xPlayer.AddItem(ID);
            });
            yield return Timing.WaitForSeconds(1f);
        }
        /// <summary>
        /// Runs ResetPlayerStatus 2 seconds after the call; the coroutine itself ends after 1
        /// second, and the delayed call still runs on its own.
        /// </summary>
        public IEnumerator<float> DoRoundStart()
        {
            Timing.CallDelayed(2f, () =>
            {
                ResetPlayerStatus();
            });
            yield return Timing.WaitForSeconds(1f);
        }

        /// <summary>
        /// 检查权限
        /// </summary>
        public bool CheckAdmin(string SteamID, ref string response)
        {
            // An empty AdminSteamID grants permission to every caller.
            if (UserRecord.ELVALINPlugin.Config.AdminSteamID != string.Empty)
            {
                // The appended comma makes Split return a trailing empty entry; "a,b" becomes
                // ["a","b",""]. Matching is exact and case-sensitive, and spaces are not trimmed.
                string[] admins = (UserRecord.ELVALINPlugin.Config.AdminSteamID + ",").Split(',');
                bool authority = false;
                foreach (string admin in admins)
                {
                    if (SteamID == admin)
                    {
                        authority = true;
                        break;
                    }
                }
                if (!authority)
                {
                    // response is written only when permission is denied; on success the caller's
                    // value is left as it was.
                    response = "无权操作! 配置参数内的管理员SteamID= " + UserRecord.ELVALINPlugin.Config.AdminSteamID;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The identity values Exiled reads come from the readonly fields above.
        /// </summary>
        public override string Author => _author;

        public override string Name => _name;

        public override string Prefix => _prefix;

        public override Version Version => _version;

        public override Version RequiredExiledVersion => _requiredExiledVersion;

        /// <summary>
        /// Getter and setter for eventHandlers, written as a pair of overloads.
        /// </summary>
        private EventHandlers EventHandlers()
        {
            return eventHandlers;
        }
        private void EventHandlers(EventHandlers value)
        {
            eventHandlers = value;
        }

        public override void OnEnabled()
        {
            // Set before Initialize, because RunRoundThread and ResetPlayerStatus read Config
            // through this static field.
            UserRecord.ELVALINPlugin = this;

            base.OnEnabled();
            Initialize();
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            // Runs before saving; SaveAllUser still runs when ShutdownThis returns early.
            ShutdownThis();
            UserRecord.SaveAllUser(null);
        }

        public override void OnRegisteringCommands()
        {
            base.OnRegisteringCommands();
        }

        public override void OnReloaded()
        {
            base.OnReloaded();
        }

        public override void OnUnregisteringCommands()
        {
            base.OnUnregisteringCommands();
        }
        /// <summary>
        /// Routes messages by xType: "Debug", "Error" and "Warn" go to the matching level, and any
        /// other value (including "Log" and "Info") goes to Log.Info.
        /// </summary>
        public void AddLog(string sStr, string xType = "Log")
        {
            try
            {
                switch (xType)
                {
                    case "Debug":
                        Log.Debug(sStr, true);
                        break;
                    case "Error":
                        Log.Error(sStr);
                        break;
                    case "Warn":
                        Log.Warn(sStr);
                        break;
                    default:
                        Log.Info(sStr);
                        break;
                }
            }
            catch (Exception ex)
            {
                // If the logger itself throws, the exception message is written at Info level
                // rather than passed to the caller.
                Log.Info(ex.Message);
            }
        }

        public void ShowHint(Player play, string sMsg, int nTime = 3)
        {
            try
            {
                // A null player or an empty message is ignored without error.
                if (sMsg == null || sMsg == string.Empty || play == null) return;
                // A duration of zero or less becomes 3 seconds; for example, -1 gives a 3-second
                // hint.
                if (nTime <= 0) nTime = 3;
                play.ShowHint(sMsg, nTime);
            }
            catch { }
        }

        public void SetUserRank(Player player, int nCount, string sRankName, string sColor = null)
        {
            // An empty rank name returns before the colour is looked at, so a colour is never
            // applied without a name.
            if (sRankName == null || sRankName == string.Empty) return;

            if (player.RankName != sRankName) player.RankName = sRankName;
            if (sColor != null && player.RankColor != sColor)
            {
                // SessionVariables is a dictionary whose Add throws on an existing key, so the old
                // entry is removed before the new colour is stored.
                if (player.SessionVariables.ContainsKey("ELVALIN_RankColor"))
                {
                    player.SessionVariables.Remove("ELVALIN_RankColor");
                    player.SessionVariables.Add("ELVALIN_RankColor", sColor);
                }
                else player.SessionVariables.Add("ELVALIN_RankColor", sColor);

                player.RankColor = sColor;
            }
        }

        /// <summary>
        /// 获取认证状态
        /// </summary>
        string GetState(string States)
        {
            // {1} is filled with the registration code and {0} with the feature label, giving
            // "认证码= <code> 状态:<label>"; the default case builds a different string with the state
            // first.
            string s = "认证码= {1} 状态:";
            switch (States)
            {
                case "LevelEnabled":
                    s = string.Format(s + "{0}", "LevelEnabled禁止操作", Config.RegCode);
                    break;
                case "RankEnabled":
                    s = string.Format(s + "{0}", "RankEnabled禁止操作", Config.RegCode);
                    break;
                case "RankColorEnabled":
                    s = string.Format(s + "{0}", "RankColorEnabled禁止操作", Config.RegCode);
                    break;
                case "SayEnabled":
                    s = string.Format(s + "{0}", "SayEnabled禁止操作", Config.RegCode);
                    break;
                case "ColaEnabled":
                    s = string.Format(s + "{0}", "ColaEnabled禁止操作", Config.RegCode);
                    break;
                case "FullAmmo":
                    s = string.Format(s + "{0}", "FullAmmo禁止操作", Config.RegCode);
                    break;
                case "SCP181Enabled":
                    s = string.Format(s + "{0}", "SCP181Enabled", Config.RegCode);
                    break;
                case "RoomLightEnable":
                    s = string.Format(s + "{0}", "RoomLightEnable禁止操作", Config.RegCode);
                    break;
                case "BlackEnabled":
                    s = string.Format(s + "{0}", "BlackEnabled禁止操作", Config.RegCode);
                    break;
                case "WhiteEnabled":
                    s = string.Format(s + "{0}", "WhiteEnabled禁止操作", Config.RegCode);
                    break;
                case "Complain":
                    s = string.Format(s + "{0}", "Complain禁止操作", Config.RegCode);
                    break;
                case "积分":
                    s = string.Format(s + "{0}", "积分禁止操作", Config.RegCode);
                    break;
                case "启用燕双鹰":
                    s = string.Format(s + "{0}", "启用燕双鹰禁止操作", Config.RegCode);
                    break;
                case "启用SCP1048":
                    s = string.Format(s + "{0}", "启用SCP1048禁止操作", Config.RegCode);
                    break;
                default:
                    s = "状态:" + States + " 认证码= " + Config.RegCode + "";
                    break;
            }

            return s;
        }

        /// <summary>
        /// 读数据
        /// </summary>
        bool LookUser(ref bool[] FuncEnable)
        {
            // Without a registration code no request is made, and Initialize sets up nothing.
            if (Config.RegCode == null || Config.RegCode == string.Empty)
            {
                AddLog("未设置认证码,NULL", "Error");
                return false;
            }
            string userXmlString = "ServerName=" + Server.Name + "&Command=ReadUser&sModuleMask=&sAMD64=&sMAC=";
            // Post is called outside the try below, so a network exception here passes through
            // Initialize to OnEnabled. On success this variable holds the server reply rather than
            // the request.
            userXmlString = Post(userXmlString, 2000);
            try
            {
                XmlDocument doc = new XmlDocument();
                // With a null XmlResolver, external entities and DTDs in the reply are not
                // fetched.
                doc.XmlResolver = null;
                doc.LoadXml(userXmlString);

                // A missing States or Msg node makes InnerText throw, which the catch turns into a
                // false result.
                string states = doc.SelectSingleNode("ELVALIN_0000000/States").InnerText;
                string msg = doc.SelectSingleNode("ELVALIN_0000000/Msg").InnerText;
                // The server's message is logged at Error level whatever the state is.
                AddLog(msg, "Error");

                // Each check here follows one rule: a flag that is on stays on only if its Read165
                // node exists and its text matches exactly; otherwise the flag is switched off in
                // memory and a warning is logged. A flag that is already off is never switched on.
                if (Config.LevelEnabled && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_003") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_003").InnerText != "0000000"))
                {

                    Config.LevelEnabled = false;
                    AddLog(GetState("LevelEnabled"), "Warn");
                }

                if (Config.RankEnabled && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_004") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_004").InnerText != "0000000"))
                {

                    Config.RankEnabled = false;
                    AddLog(GetState("RankEnabled"), "Warn");
                }

                if (Config.RankColorEnabled && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_002") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_002").InnerText != "0000000"))
                {

                    Config.RankColorEnabled = false;
                    AddLog(GetState("RankColorEnabled"), "Warn");
                }

                if (Config.SayEnabled && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_005") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_005").InnerText != "0000000"))
                {

                    Config.SayEnabled = false;
                    AddLog(GetState("SayEnabled"), "Warn");
                }

                // ColaEnabled reads etc801_001 and RankColorEnabled reads etc801_002, so the node
                // numbers do not follow the order of the checks.
                if (Config.ColaEnabled && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_001") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_001").InnerText != "0000000"))
                {

                    Config.ColaEnabled = false;
                    AddLog(GetState("ColaEnabled"), "Warn");
                }

                if (Config.FullAmmo && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_006") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_006").InnerText != "0000000"))
                {

                    Config.FullAmmo = false;
                    AddLog(GetState("FullAmmo"), "Warn");
                }

                if (Config.SCP181Enabled && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_008") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_008").InnerText != "0000000"))
                {

                    Config.SCP181Enabled = false;
                    AddLog(GetState("SCP181Enabled"), "Warn");
                }


                if (Config.RoomLightEnable && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_007") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_007").InnerText != "0000000"))
                {

                    Config.RoomLightEnable = false;
                    AddLog(GetState("RoomLightEnable"), "Warn");
                }

                if (Config.BlackEnabled && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_009") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_009").InnerText != "0000000"))
                {

                    Config.BlackEnabled = false;
                    AddLog(GetState("BlackEnabled"), "Warn");
                }

                if (Config.WhiteEnabled && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_010") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc801_010").InnerText != "0000000"))
                {

                    Config.WhiteEnabled = false;
                    AddLog(GetState("WhiteEnabled"), "Warn");
                }
                // Logged only when WhiteEnabled survives the check above.
                if (Config.WhiteEnabled)
                {
                    AddLog("35个性化语音包=" + Config.RegCode, "Info");
                }

                //投诉系统
                if (Config.Complain && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc802_002") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc802_002").InnerText != "0000000"))
                {

                    Config.Complain = false;
                    AddLog(GetState("Complain"), "Warn");
                }
                //ScoreSystem
                if (Config.积分 && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc802_003") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc802_003").InnerText != "0000000"))
                {

                    Config.积分 = false;
                    AddLog(GetState("积分"), "Warn");
                }
                //Yan_Shuang_Yin
                if (Config.启用燕双鹰 && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc802_004") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc802_004").InnerText != "0000000"))
                {

                    Config.启用燕双鹰 = false;
                    AddLog(GetState("启用燕双鹰"), "Warn");
                }
                if (Config.启用SCP1048 && (doc.SelectSingleNode("ELVALIN_0000000/Read165/etc802_001") == null || doc.SelectSingleNode("ELVALIN_0000000/Read165/etc802_001").InnerText != "0000000"))
                {

                    Config.启用SCP1048 = false;
                    AddLog(GetState("启用SCP1048"), "Warn");
                }
                // The flag changes above take effect even when the state is not "OK", because they
                // happen before this result is returned.
                return states == "OK";
            }
            catch (Exception ex)
            {
                AddLog(Config.RegName + ": LookUser Error:" + ex.Message, "Error");
                // userXmlString now holds the reply, so the text logged here is the server
                // response, not the request.
                AddLog("LookUser: Post URL =" + userXmlString, "Error");
                return false;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void Initialize()
        {
            bool[] FuncEnable = new bool[10];
            // A failed check ends setup here, leaving eventHandlers null, so ShutdownThis later
            // does nothing.
            if (!LookUser(ref FuncEnable)) return;

            if (doThreadRun == null)
            {
                doThreadRun = Timing.RunCoroutine(RunRoundThread());
            }
            if (doThreadPost == null)
            {
                doThreadPost = new System.Threading.Thread(RunPostThread);
                // As a background thread, it does not keep the process alive when the server shuts
                // down.
                doThreadPost.IsBackground = true;
                doThreadPost.Start();
            }

            // Every subscription below is bound to this one instance; ShutdownThis removes them
            // through the same instance, because -= only removes a delegate bound to the same
            // target.
            EventHandlers(new EventHandlers(this));

            //注册事件
            Handlers.Player.Joined += EventHandlers().Joined;
            Handlers.Player.Destroying += EventHandlers().PlayerDestroying;
            Handlers.Player.Escaping += EventHandlers().PlayerEscaping;
            Handlers.Player.UsingItem += EventHandlers().UsingItem;
            Handlers.Player.ProcessingHotkey += EventHandlers().ProcessingHotkey;
            Handlers.Player.ReloadingWeapon += EventHandlers().ReloadingWeapon;
            Handlers.Player.DryfiringWeapon += EventHandlers().DryfiringWeapon;
            Handlers.Player.Spawning += EventHandlers().Spawning;
            Handlers.Player.PickingUpItem += EventHandlers().PickingUpItem;
            Handlers.Player.Verified += EventHandlers().PlayerVerified;
            Handlers.Player.Hurting += EventHandlers().Hurting;
            Handlers.Player.Died += EventHandlers().PlayerDie;

            Handlers.Server.RoundEnded += EventHandlers().OnRoundEnd;
            Handlers.Server.RoundStarted += EventHandlers().OnRoundStart;

            // 燕双鹰, SCP1048, 积分 and level registration depend on flags that LookUser may have just
            // switched off; IsGuard, IsScp035, IsQBL, 造反 and 娱乐_谁是凶手 are not checked by LookUser.
            if (Config.IsGuard)
            {
                保安队长.Instance.Register(Config);
                Log.Info("IXLABEX保安队长功能=开启");
            }
            if (Config.IsScp035)
            {
                Scp035.Instance.Register(Config);
                Log.Info("IXLABEXSCP035功能=开启");
            }
            if (Config.IsQBL)
            {
                乔碧萝.Instance.Register(Config);
                Log.Info("IXLABEX乔碧萝化学功能=开启");
            }
            if (Config.启用燕双鹰)
            {
                燕双鹰.Instance.Register(Config);
                Log.Info("IXLABEX燕双鹰消防功能=开启");
            }
            if (Config.启用SCP1048)
            {
                SCP1048_A.Instance.Register();
                Log.Info("IXLABEXSCP1048A=开启");
            }
            if (Config.积分)
            {
                积分管理.积分.Register(Config);
                Log.Info("IXLABEX积分系统=开启");
            }
            if (Config.LevelEnabled)
            {
                等级管理.等级.Register(Config);
                Log.Info("IXLABEX等级系统=开启");
            }
            if (Config.造反)
            {
                造反功能.造反.Register(Config);
                Log.Info("IXLABEXSCP1265乱杀功能=开启");
            }
            if (Config.娱乐_谁是凶手)
            {
                谁是凶手.Instance.Register(Config);
                Log.Info("IXLABEX匪夷所思之谁是凶手=开启");
            }

        }

        // 插件关闭
        void ShutdownThis()
        {
            // Returns early when Initialize did not get past LookUser, so no handlers or modules
            // are unregistered.
            if (EventHandlers() == null) return;
            if (doThreadRun != null) Timing.KillCoroutines(doThreadRun.Value);
            doThreadRun = null;
            // Clearing the field stops RunPostThread after its current sleep; the thread is not
            // joined, and items still in PostList stay queued.
            doThreadPost = null;

            // Each removal mirrors a subscription in Initialize and must stay paired with it.
            Handlers.Player.Joined -= EventHandlers().Joined;
            Handlers.Player.Destroying -= EventHandlers().PlayerDestroying;
            Handlers.Player.Escaping -= EventHandlers().PlayerEscaping;
            Handlers.Player.UsingItem -= EventHandlers().UsingItem;
            Handlers.Player.ProcessingHotkey -= EventHandlers().ProcessingHotkey;
            Handlers.Player.ReloadingWeapon -= EventHandlers().ReloadingWeapon;
            Handlers.Player.DryfiringWeapon -= EventHandlers().DryfiringWeapon;
            Handlers.Player.Spawning -= EventHandlers().Spawning;
            Handlers.Player.PickingUpItem -= EventHandlers().PickingUpItem;
            Handlers.Player.Verified -= EventHandlers().PlayerVerified;
            Handlers.Player.Hurting -= EventHandlers().Hurting;
            Handlers.Player.Died -= EventHandlers().PlayerDie;

            Handlers.Server.RoundEnded -= EventHandlers().OnRoundEnd;
            Handlers.Server.RoundStarted -= EventHandlers().OnRoundStart;

            // Unregistration reads the Config flags as they are now, so a flag changed after
            // Initialize leaves its module registered or unregisters one that was never
            // registered.
            if (Config.IsGuard)
            {
                保安队长.Instance.UnRegister();
                Log.Info("IXLABEX保安队长功能=关闭");
            }
            if (Config.IsScp035)
            {
                Scp035.Instance.UnRegister();
                Log.Info("IXLABEXSCP035功能=关闭");
            }
            if (Config.IsQBL)
            {
                乔碧萝.Instance.UnRegister();
                Log.Info("IXLABEX乔碧萝化学功能=关闭");
            }
            if (Config.启用SCP1048)
            {
                SCP1048_A.Instance.UnRegister();
                Log.Info("IXLABEXSCP1048A=关闭");
            }
            if (Config.积分)
            {
                积分管理.积分.UnRegister();
                Log.Info("IXLABEX积分系统=关闭");
            }
            if (Config.LevelEnabled)
            {
                等级管理.等级.UnRegister();
                Log.Info("IXLABEX等级系统=关闭");
            }
            if (Config.造反)
            {
                造反功能.造反.UnRegister();
                Log.Info("IXLABEXSCP1265乱杀功能=关闭");
            }
            if (Config.娱乐_谁是凶手)
            {
                谁是凶手.Instance.UnRegister();
                Log.Info("IXLABEX匪夷所思之谁是凶手=关闭");
            }
            if (Config.启用燕双鹰)
            {
                燕双鹰.Instance.UnRegister();
                Log.Info("IXLABEX燕双鹰消防功能=关闭");
            }
        }

        // 角色重置
        void ResetPlayerStatus()
        {
            // The broadcast lasts 3 seconds and is shown only when 造反 is on.
            if (UserRecord.ELVALINPlugin.Config.造反)
            {
                Functions.Broadcast("正式上班提示：本回合开局后所有人角色已被重置到163区执勤，1265乱杀仍正常!", 3, false);
            }

            // When SCP181Enabled is off, picked starts true and no player is chosen; when it is
            // on, the first Class-D in PlayerManager.players order gets the special rank, and at
            // most one player does.
            bool picked = !Config.SCP181Enabled;

            foreach (var gameObject in PlayerManager.players)
            {
                Player player = Player.Get(gameObject);
                if (player == null) continue;
                //错误noclip清除
                if (player.SessionVariables.ContainsKey("NoClip_Sta")) player.SessionVariables.Remove("NoClip_Sta");

                if (player.Role == RoleType.ClassD || player.Role == RoleType.Scientist)
                {
                    player.SessionVariables.Add("NoClip_Sta", null);
                }
                if (!picked && player.Role == RoleType.ClassD)
                {
                    // The previous rank name and colour are saved under RankName_0 and RankColor_0
                    // before being replaced, and RankName_1 is cleared.
                    player.SessionVariables["RankName_1"] = null;
                    player.SessionVariables["RankName_0"] = player.RankName;
                    player.SessionVariables["RankColor_0"] = player.RankColor;
                    player.RankName = "宝石分部冰箱";
                    player.RankColor = "silver";

                    picked = true;
                }
            }
        }
    }
}
