using System.Diagnostics;
using System.Reflection;

using CommunityToolkit.Mvvm.ComponentModel;

namespace WIFISettingHelper
{
    /// <summary>
    /// TitleArea.xaml 区域的绑定逻辑
    /// </summary>
    public partial class TitleAreaViewModel : ObservableRecipient
    {

        /// <summary>
        /// 当前程序版本
        /// </summary>
        private string versionInfo;
        public string VersionInfo
        {
            get { return versionInfo; }
            set { SetProperty(ref versionInfo, value); }
        }

        public TitleAreaViewModel()
        {
            //版本信息
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            VersionInfo = "v" + fileVersion.FileVersion;
        }
    }
}
