/*
 * Adapts the stored settings object for data binding: each property reads straight from the
 * wrapped MQTTconfig and writes back through SetProperty, which assigns through the setter lambda
 * and raises PropertyChanged only when the value differs. The DisplayName, Category and Browsable
 * attributes supply the labels and groups for a property-grid style editor. Edits change memory
 * only; they reach disk when MQTTconfig.Save is called elsewhere.
 */
using System.ComponentModel;


using CommunityToolkit.Mvvm.ComponentModel;


namespace WIFISettingHelper
{
    /// <summary>
    /// MQTT配置参数绑定类
    /// </summary>
    public partial class MQTT_VO : ObservableObject
    {
        //参数存储类
        public readonly MQTTconfig config;

        /// <summary>
        /// Holds the caller's object by reference, so when MainViewModel passes Global.config, grid
        /// edits are exactly what Global.config.Save writes.
        /// </summary>
        public MQTT_VO(MQTTconfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// 逆变器WIFI 名称
        /// </summary>
        [DisplayName("WIFI Name")]
        [Category("逆变器 连接配置")]
        [Browsable(true)]
        public string WIFIName
        {
            get => config.WIFIName;
            // Example: setting "HomeNet" while config.WIFIName is already "HomeNet" makes
            // SetProperty return false without writing or notifying.
            set => SetProperty(config.WIFIName, value, config, (p, n) => p.WIFIName = n);
        }

        /// <summary>
        ///逆变器WIFI 密码
        /// </summary>
        [DisplayName("WIFI Password")]
        [Category("逆变器 连接配置")]
        [Browsable(true)]
        public string WIFIPassword
        {
            get => config.WIFIPassword;
            set => SetProperty(config.WIFIPassword, value, config, (p, n) => p.WIFIPassword = n);
        }






        /// <summary>
        /// 逆变器 的MQTT的Host
        /// </summary>
        [DisplayName("Device MQTT Host")]
        [Category("逆变器MQTT配置")]
        [Browsable(true)]
        public string InverterMQTTWIFIHost
        {
            get => config.InverterMQTTWIFIHost;
            set => SetProperty(config.InverterMQTTWIFIHost, value, config, (p, n) => p.InverterMQTTWIFIHost = n);
        }

        /// <summary>
        /// 连接MQTT的用户名
        /// </summary>
        [DisplayName("Device MQTT name")]
        [Category("逆变器MQTT配置")]
        [Browsable(true)]
        public string InverterMQTTUserName
        {
            get => config.InverterMQTTUserName;
            set => SetProperty(config.InverterMQTTUserName, value, config, (p, n) => p.InverterMQTTUserName = n);
        }

        /// <summary>
        /// 连接MQTT的密码
        /// </summary>
        [DisplayName("Device MQTT password")]
        [Category("逆变器MQTT配置")]
        [Browsable(true)]
        public string InverterMQTTPassWord
        {
            get => config.InverterMQTTPassWord;
            set => SetProperty(config.InverterMQTTPassWord, value, config, (p, n) => p.InverterMQTTPassWord = n);
        }
    }
}
