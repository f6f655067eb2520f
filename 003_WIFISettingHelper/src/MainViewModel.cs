/*
 * Backs the main window with the settings wrapper and two commands. Save persists Global.config.
 * Connect reads the current IP address and opens a socket to it through a fresh helper. It then
 * sends four JSON commands in a fixed order with 1500 ms pauses: WiFi credentials with a CRC
 * (1003), MQTT user and password (1007), MQTT host (100B), and finally 001E, whose message refers
 * to restarting the WiFi module. Each successful send shows a success popup, and a failed
 * connection shows an error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using BB.CommonHelper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WIFISettingHelper
{
    public partial class MainViewModel : ObservableRecipient
    {
        //主区域的参数 和 配置页面的属性绑定
        private MQTT_VO _MQTTconfig;

        /// <summary>
        /// Binding target for the settings editor; replacing it raises PropertyChanged so the view
        /// rebinds.
        /// </summary>
        public MQTT_VO MQTTconfig
        {
            get { return _MQTTconfig; }
            set { SetProperty(ref _MQTTconfig, value); }
        }

        //连接按钮
        public RelayCommand Connect { get; set; }

        //保存按钮
        public RelayCommand Save { get; set; }

        public MainViewModel()
        {
            // The wrapper captures whatever Global.config holds now, so the settings must be
            // loaded before this constructor runs.
            MQTTconfig = new MQTT_VO(Global.config);
            Connect = new RelayCommand(() => ConnectCommand());
            Save = new RelayCommand(() => SaveCommand());
        }

        /// <summary>
        /// 改变语言
        /// </summary>
        public async void ChangeLanguage()
        {
            ModifyCategoryAttributes(MQTTconfig);
        }

        /// <summary>
        /// 修改类属性显示名称
        /// </summary>
        /// <param name="obj"></param>
        public static void ModifyCategoryAttributes(object obj)
        {
            PropertyDescriptorCollection ps = TypeDescriptor.GetProperties(obj);
            foreach (PropertyDescriptor p in ps)
            {
            }
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        private async void SaveCommand()
        {
            // Grid edits already live in Global.config through MQTT_VO, so saving that one object
            // persists them.
            Global.config.Save();
            Global.ShowinfoAndRecord("保存成功", LogType.success);
        }
        private async void ConnectCommand()
        {


            // A null or empty address is treated as no suitable WiFi: a warning is shown and no
            // socket is opened.
            string ip = WIFIHelper.GetCurrentIPAddress();
            if (!string.IsNullOrEmpty(ip))
            {
                // Not awaited, so ConnectCommand returns while the command sequence continues on
                // its own.
                setcommand(ip);
            }
            else
            {
                Global.ShowinfoAndRecord("未连接合适的WiFi", LogType.warning);
            }


        }
        private async void setcommand(string ip)
        {
            //设置 WIFI 名称 和密码
            Global.SocketHelper = new LORNEREX.SocketHelper.SocketHelper();
            // Each run replaces the global helper; ConnectStatus after Init decides whether any
            // command is sent.
            Global.SocketHelper.Init(ip, 1001, 3000, 0);
            if (Global.SocketHelper.ConnectStatus)
            {
                // One JObject is reused for all four commands; each step overwrites type, seq and
                // dev and assigns a new msg object, so no fields carry over.
                JObject jsondata = new JObject();
                //设置WIFI 账号密码,完成自动连接WIFI
                {
                    jsondata["type"] = "1003";
                    jsondata["seq"] = 1;
                    jsondata["dev"] = 1;
                    jsondata["msg"] = new JObject();
                    jsondata["msg"]["wifiSsid"] = MQTTconfig.WIFIName;
                    jsondata["msg"]["wifiPwd"] = MQTTconfig.WIFIPassword;
                    // The CRC input is SSID, then password, then a fixed suffix; for SSID "Lab"
                    // and password "pw1" it starts "Labpw1". The CRC16 bytes are then written as
                    // hex text.
                    jsondata["msg"]["crc"] = BB.CommonHelper.ByteHelper.ToHexStrFromByteWithOutEmpty(BB.CommonHelper.CRCHelper.AddCRC16ByString(MQTTconfig.WIFIName + MQTTconfig.WIFIPassword + "ValroRo", true, true).ToArray(), false);
                    string jsonStr = jsondata.ToString();
                    // Send runs on a worker thread to keep the UI responsive. The message below
                    // means the bytes were sent; it does not mean the device replied.
                    if (await Task.Run(() => Global.SocketHelper.Send(jsonStr)))
                        Global.ShowinfoAndRecord("设置WIFI的账号密码成功", LogType.success);
                    // The pause runs whether or not the send succeeded, and later steps still run
                    // after a failed send.
                    await Task.Delay(1500);
                }

                //设置逆变器MQTT连接WIFI的账号和密码
                {
                    jsondata["type"] = "1007";
                    jsondata["seq"] = 1;
                    jsondata["dev"] = 1;
                    jsondata["msg"] = new JObject();
                    jsondata["msg"]["mqttUser"] = MQTTconfig.InverterMQTTUserName;
                    jsondata["msg"]["mqttPwd"] = MQTTconfig.InverterMQTTPassWord;
                    string jsonStr = jsondata.ToString();
                    if (await Task.Run(() => Global.SocketHelper.Send(jsonStr)))
                        Global.ShowinfoAndRecord("设置MQTT用户名密码成功", LogType.success);
                    await Task.Delay(1500);
                }
                {
                    //设置逆变器连接的MQTT连连接的
                    jsondata["type"] = "100B";
                    jsondata["seq"] = 1;
                    jsondata["dev"] = 1;
                    jsondata["msg"] = new JObject();
                    jsondata["msg"]["mqttHost"] = MQTTconfig.InverterMQTTWIFIHost;
                    string jsonStr = jsondata.ToString();
                    if (await Task.Run(() => Global.SocketHelper.Send(jsonStr)))
                        Global.ShowinfoAndRecord("设置WIFI的host成功", LogType.success);
                    await Task.Delay(1500);
                }

                //发送命令让逆变器重启
                {
                    // Sent last with an empty msg, after all settings have gone out.
                    jsondata["type"] = "001E";
                    jsondata["seq"] = 1;
                    jsondata["dev"] = 1;
                    jsondata["msg"] = new JObject();
                    string jsonStr = jsondata.ToString();
                    if (await Task.Run(() => Global.SocketHelper.Send(jsonStr)))
                        Global.ShowinfoAndRecord("发送 重启WIFI模块指令 成功", LogType.success);
                    await Task.Delay(1500);
                }
            }
            else
            {
                Global.ShowinfoAndRecord("TCP连接失败WIFI模块失败！", LogType.error);

            }
        }
    }
}
