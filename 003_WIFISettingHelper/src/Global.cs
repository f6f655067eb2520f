/*
 * Holds the application's shared objects in static fields: the settings object, the main view
 * model, the title bar control with its view model, and the socket helper. Other classes read and
 * reassign these at runtime. It also provides a popup notification helper and a language switch
 * that passes a culture name to LanguageManager.
 */
using HandyControl.Controls;
using System.Windows;

using WIFISettingHelper.Language;
using System.Globalization;

namespace WIFISettingHelper
{
    /// <summary>
    /// 全局区间值
    /// </summary>
    public class Global
    {
        private static readonly string _token;

        //MQTT配置
        public static MQTTconfig config = new MQTTconfig();

        //主区域 逻辑
        public static MainViewModel mv = new MainViewModel();

        //title 区域 界面
        public static TitleArea titleArea = new TitleArea();
        public static TitleAreaViewModel TitleAreaViewModel = new TitleAreaViewModel();

        //Scoket连接对象
        public static LORNEREX.SocketHelper.SocketHelper SocketHelper = new LORNEREX.SocketHelper.SocketHelper();

        /// <summary>
        /// 全局弹窗
        /// </summary>
        /// <param name="info"></param>
        /// <param name="type"></param>
        public static void ShowinfoAndRecord(string info, LogType type = LogType.success)
        {
            // The severity picks the Growl style and the wait time, which rises from 3 for success
            // through 4 and 5 to 6 for error; an unmatched value shows nothing.
            switch (type)
            {
                case LogType.success: Growl.Success(new HandyControl.Data.GrowlInfo { Message = info, CancelStr = info, WaitTime = 3, Token = _token }); break;
                case LogType.info: Growl.Info(new HandyControl.Data.GrowlInfo { Message = info, CancelStr = info, WaitTime = 4, Token = _token }); break;
                case LogType.warning: Growl.Warning(new HandyControl.Data.GrowlInfo { Message = info, CancelStr = info, WaitTime = 5, Token = _token }); break;
                case LogType.error: Growl.Error(new HandyControl.Data.GrowlInfo { Message = info, CancelStr = info, WaitTime = 6, Token = _token }); break;
            }

        }

        /// <summary>
        /// 改变语言
        /// </summary>
        /// <param name="Lang"></param>
        public static void ChangeLanguage(string Lang)
        {
            // No saved language, as on a first run, leaves the culture unchanged; a name that is
            // not a known culture throws from the CultureInfo constructor.
            if (Lang == null)
            {
                return;
            }
            LanguageManager.Instance.ChangeLanguage(new CultureInfo(Lang));
        }
    }

    public enum LogType
    { success, info, warning, error }

}
