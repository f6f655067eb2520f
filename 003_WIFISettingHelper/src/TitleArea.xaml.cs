/*
 * Title bar control: the config button opens a popup of language buttons, each carrying a culture
 * name in its Tag. Clicking one closes the popup and, if it differs from the saved language,
 * switches the culture and saves it.
 */
using System.Windows;
using System.Windows.Controls;
using WIFISettingHelper.Language;

namespace WIFISettingHelper
{
    /// <summary>
    /// TitleArea.xaml 的交互逻辑
    /// </summary>
    public partial class TitleArea : Grid
    {
        public TitleArea()
        {
            InitializeComponent();
        }


        #region 实现页面内部功能


        private void ButtonLangs_OnClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button button && button.Tag is string Lang)
            {
                PopupConfig.IsOpen = false;
                // Lang.Equals(null) is false, so the first pick after a run with no saved language
                // always applies.
                if (Lang.Equals(Global.config.Lang))
                {
                    return;
                }
                Global.ChangeLanguage(Lang);
                Global.config.Lang = Lang;
                Global.config.Save();
            }
        }

        private void ButtonConfig_Click(object sender, RoutedEventArgs e)
        {
            PopupConfig.IsOpen = true;
        }

        #endregion
    }

}
