using System;
using System.Globalization;
using System.Resources;
using System.Text;

namespace WIFISettingHelper.Language
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Lang
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Lang()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WIFISettingHelper.Language.Lang", typeof(Lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string _1
        {
            get
            {
                return ResourceManager.GetString("1", resourceCulture);
            }
        }

        internal static string _2
        {
            get
            {
                return ResourceManager.GetString("2", resourceCulture);
            }
        }

        internal static string _3
        {
            get
            {
                return ResourceManager.GetString("3", resourceCulture);
            }
        }

        internal static string _4
        {
            get
            {
                return ResourceManager.GetString("4", resourceCulture);
            }
        }

        internal static string _5
        {
            get
            {
                return ResourceManager.GetString("5", resourceCulture);
            }
        }

        internal static string _6
        {
            get
            {
                return ResourceManager.GetString("6", resourceCulture);
            }
        }
    }


    /// <summary>
    /// 语言类
    /// </summary>
    public class LanguageManager : System.ComponentModel.INotifyPropertyChanged
    {
        //单例类
        public static LanguageManager Instance => lazy.Value;

        //泛型单体
        private static readonly System.Lazy<LanguageManager> lazy = new System.Lazy<LanguageManager>(() => new LanguageManager());

        //资源管理器
        private readonly System.Resources.ResourceManager resourceManager;

        //构造
        public LanguageManager()
        {
            resourceManager = new System.Resources.ResourceManager("WIFISettingHelper.Language.Lang", typeof(LanguageManager).Assembly);
        }

        //更改属性委托
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        //索引器
        public string this[string name]
        {
            get
            {
                if (name == null)
                    throw new System.ArgumentNullException("name");

                var resource = resourceManager.GetString(name);
                return resource;
            }
        }

        //改变语言
        public void ChangeLanguage(System.Globalization.CultureInfo cultureInfo)
        {
            System.Globalization.CultureInfo.CurrentCulture = cultureInfo;
            System.Globalization.CultureInfo.CurrentUICulture = cultureInfo;
            var e = new System.ComponentModel.PropertyChangedEventArgs("Item[]");
            PropertyChanged?.Invoke(this, e);
        }
    }
}
