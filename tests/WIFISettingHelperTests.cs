/*
 * Tests the Wi-Fi setting tool. Values set through MQTT_VO and saved by MQTTconfig must be read
 * back by a fresh Init, a language change must switch texts and raise change events, and the
 * command CRC must be CRC-16/MODBUS with the high byte first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BB.CommonHelper;
using WIFISettingHelper;
using WIFISettingHelper.Language;
using Xunit;

namespace Tests
{
    public class WIFISettingHelperTests
    {
        [Fact]
        public void SavedSettingsAreReadBackOnStart()
        {
            string home = Environment.CurrentDirectory;
            // The current directory is process-wide, so the finally restores it before other tests
            // run.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                // With nothing saved yet in the new folder, Init must give null, since
                // ConfigBase.Init returns null when the file cannot be read.
                Assert.Null(new MQTTconfig().Init<MQTTconfig>());

                var config = new MQTTconfig();
                // The values go in through MQTT_VO, which wraps the config, but must come back on
                // the loaded MQTTconfig itself. Lang is set on the config directly.
                var vo = new MQTT_VO(config);
                vo.WIFIName = "Module-AP";
                vo.WIFIPassword = "12345678";
                vo.InverterMQTTWIFIHost = "127.0.0.1";
                vo.InverterMQTTUserName = "user";
                vo.InverterMQTTPassWord = "secret";
                config.Lang = "en-US";
                config.Save();

                MQTTconfig loaded = new MQTTconfig().Init<MQTTconfig>();
                Assert.Equal(("Module-AP", "12345678", "127.0.0.1", "user", "secret", "en-US"),
                    (loaded.WIFIName, loaded.WIFIPassword, loaded.InverterMQTTWIFIHost, loaded.InverterMQTTUserName, loaded.InverterMQTTPassWord, loaded.Lang));
            }
            finally
            {
                Environment.CurrentDirectory = home;
            }
        }

        [Fact]
        public void LanguageChangeSwitchesTextsAndNotifiesBindings()
        {
            var changed = new List<string>();
            LanguageManager.Instance.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Each ChangeLanguage call must raise exactly one PropertyChanged, so two calls give
            // two entries. The handler stays on the singleton afterwards.
            LanguageManager.Instance.ChangeLanguage(new CultureInfo("en-US"));
            Assert.Equal("Connect", LanguageManager.Instance["2"]);
            LanguageManager.Instance.ChangeLanguage(new CultureInfo("zh-CN"));
            Assert.Equal("连接", LanguageManager.Instance["2"]);
            // WPF 绑定只认 "Item[]" 作为索引器变更
            Assert.Equal(new[] { "Item[]", "Item[]" }, changed);
        }

        /// <summary>
        /// With highFirst true, the high byte 0x4B comes before 0x37, and lower false gives
        /// upper-case hex. With highFirst false the string would read 374B.
        /// </summary>
        [Fact]
        public void WifiCommandCrcIsModbusHighByteFirst()
        {
            // CRC-16/MODBUS 对 "123456789" 的校验值为 0x4B37
            Assert.Equal("4B37", ByteHelper.ToHexStrFromByteWithOutEmpty(CRCHelper.AddCRC16ByString("123456789", true, true).ToArray(), false));
        }
    }
}
