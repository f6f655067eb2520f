/*
 * Prepares shared state before the window's XAML loads. It reads settings from file, falling back
 * to defaults when Init returns null, and saves them so the file exists. It then creates the main
 * view model, attaches the title bar, and applies the saved language.
 */
using System.Windows;
using System.Windows.Controls;
using WIFISettingHelper.Language;

namespace WIFISettingHelper
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : HandyControl.Controls.Window
    {
        public MainWindow()
        {
            //读取设置
            Global.config = new MQTTconfig();
            {
                Global.config = Global.config.Init<MQTTconfig>();
                if (Global.config == null)
                {
                    Global.config = new MQTTconfig();
                }
                Global.config.Save();
            }
            // Created after the settings load because its constructor wraps Global.config.
            Global.mv = new MainViewModel();
            DataContext = Global.mv;
            {
                //标题区域 逻辑绑定
                Global.titleArea.DataContext = Global.TitleAreaViewModel;
                this.NonClientAreaContent = Global.titleArea;
            }
            Global.ChangeLanguage(Global.config.Lang);
            InitializeComponent();
        }


    }
}
