/*
 * Holds the plugin's settings as one Exiled IConfig object, and Exiled writes each Description
 * text as a comment beside its key in the YAML config file. Feature classes read these values in
 * two ways. 乔碧萝.Register and 保安队长.Register copy IsQBL or IsGuard once and keep that value until
 * they are registered again. The 充值, 创建035 and 变燕双鹰 commands read 积分, IsScp035 or 启用燕双鹰 through
 * UserRecord.ELVALINPlugin.Config on every call, so a changed value takes effect on the next
 * command.
 */
using Exiled.API.Enums;
using Exiled.API.Interfaces;

using System.ComponentModel;

namespace IXLABEX
{
    public class ELVALIN_Config : IConfig
    {
#pragma warning disable IDE1006 // 命名样式
        /// <summary>
        /// Exiled checks this IConfig member to decide whether the plugin loads at all; the feature
        /// switches below matter only once it does.
        /// </summary>
        [Description("云中鹤插件是否使用")]
        public bool IsEnabled { get; set; } = true;
        [Description("验证的编码")]
        public string RegCode { get; set; } = "REG_CODE_PLACEHOLDER";
        [Description("验证的名称")]
        public string RegName { get; set; } = "user@mail.example";
        [Description("管理的SteamID")]
        public string AdminSteamID { get; set; } = "";
        [Description("等级是否启用")]
        public bool LevelEnabled { get; set; } = true;
        [Description("称号是否启用")]
        public bool RankEnabled { get; set; } = true;
        [Description("彩色称号是否启用")]
        public bool RankColorEnabled { get; set; } = true;
        [Description("黑名单是否启用")]
        public bool BlackEnabled { get; set; } = false;
        [Description("验证进服是否启用")]
        public bool WhiteEnabled { get; set; } = false;
        [Description("聊天功能是否启用")]
        public bool SayEnabled { get; set; } = true;
        [Description("可乐不掉血功能是否启用")]
        public bool ColaEnabled { get; set; } = false;
        [Description("SCP181功能是否启用")]
        public bool SCP181Enabled { get; set; } = false;
        [Description("房间亮度调整是否启用")]
        public bool RoomLightEnable { get; set; } = false;
        [Description("房间亮度调整R")]
        public float RoomLightR { get; set; } = 1.2f;
        [Description("房间亮度调整G")]
        public float RoomLightG { get; set; } = 1.2f;
        [Description("房间亮度调整B")]
        public float RoomLightB { get; set; } = 1.2f;
        [Description("回合开始关灯时长(秒)")]
        public float RoomLightDuration { get; set; } = 10f;
        [Description("回合开始关灯区域")]
        public ZoneType RoomLightZone { get; set; } = ZoneType.Unspecified;
        [Description("无限子弹是否开启")]
        public bool FullAmmo { get; set; } = false;
        [Description("投诉功能是否开启")]
        public bool Complain { get; set; } = false;
        [Description("是否开启保安队长")]
        public bool IsGuard { get; set; } = false;
        [Description("是否开启035")]
        public bool IsScp035 { get; set; } = false;
        [Description("多少人刷新035")]
        public int Scp035Limit { get; set; } = 10;
        [Description("是否开启乔碧萝")]
        public bool IsQBL { get; set; } = false;
        [Description("是否开启造反功能")]
        public bool 造反 { get; set; } = false;
        /// <summary>
        /// Read by the 充值 command on each call; when false that command replies that it is closed
        /// and returns false.
        /// </summary>
        [Description("是否开启积分功能")]
        public bool 积分 { get; set; } = false;
        [Description("是否开启娱乐 谁是凶手")]
        public bool 娱乐_谁是凶手 { get; set; } = false;
        /// <summary>
        /// These two keys have no Description, so the generated file gives no explanation for them;
        /// the duration defaults to 26, and its unit is not stated here.
        /// </summary>
        public bool 回合超时结束 { get; set; } = false;
        public float 回合超时结束时间 { get; set; } = 26f;
        [Description("是否开启燕双鹰")]
        public bool 启用燕双鹰 { get; set; } = false;
        [Description("配置燕双鹰数量")]
        public int 燕双鹰数量 { get; set; } = 10;
        /// <summary>
        /// Read by the 变燕双鹰 command on each call, together with 启用燕双鹰 above, which gates that
        /// command.
        /// </summary>
        [Description("是否开启SCP1048")]
        public bool 启用SCP1048 { get; set; } = false;
    }
}
