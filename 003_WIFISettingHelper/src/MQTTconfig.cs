using System;
using System.IO;

using System.ComponentModel;

using BB.CommonHelper;

namespace WIFISettingHelper
{
    /// <summary>
    /// MQTT配置参数存储类
    /// </summary>
    public class MQTTconfig : ConfigBase
    {
        /// <summary>
        /// Host, user and password have defaults, but Lang has none. A new config therefore leaves
        /// Lang null, and no language change is applied.
        /// </summary>
        public MQTTconfig()
        {              //文件
            DicHelper.CreateDic("Config", false);
            // The path is relative to the current directory, not the executable's folder, so
            // starting from another directory reads another file.
            filePath = Path.Combine(Environment.CurrentDirectory, "Config", "MQTTconfig.json");
        }

        /// <summary>
        /// 逆变器WIFI 当前WIFI名称
        /// </summary>
        [DisplayName("WIFI 名称")]
        [Category("逆变器连接配置")]
        public string WIFIName { get; set; }

        /// <summary>
        ///逆变器WIFI 当前WIFI密码
        /// </summary>
        [DisplayName("WIFI 密码")]
        [Category("逆变器连接配置")]
        public string WIFIPassword { get; set; }





        /// <summary>
        /// 语言
        /// </summary>
        [DisplayName("语言")]
        [Category("逆变器MQTT配置")]
        public string Lang { get; set; }


        /// <summary>
        /// 逆变器 MQTT HOST
        /// </summary>
        [DisplayName("逆变器 MQTT Host")]
        [Category("逆变器MQTT配置")]
        public string InverterMQTTWIFIHost { get; set; } = "203.0.113.10";

        /// <summary>
        /// 逆变器 MQTT 用户名
        /// </summary>
        [DisplayName("逆变器 MQTT 用户名")]
        [Category("逆变器MQTT配置")]
        public string InverterMQTTUserName { get; set; } = "admin";

        /// <summary>
        /// 逆变器 MQTT 密码
        /// </summary>
        [DisplayName("逆变器 MQTT 密码")]
        [Category("逆变器MQTT配置")]
        public string InverterMQTTPassWord { get; set; } = "admin";
    }


}
