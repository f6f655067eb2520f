/*
 * Takes the first wireless adapter that is up and returns its first IPv4 gateway as text. It
 * returns null when no such adapter exists or when that adapter has no IPv4 gateway.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace WIFISettingHelper
{
    /// <summary>
    /// WIFI 帮助类
    /// </summary>
    public static class WIFIHelper
    {
        /// <summary>
        /// 第一个已启用无线网卡的 IPv4 网关，电脑连上模块的 WIFI 时即为模块地址；没有时返回 null
        /// </summary>
        public static string GetCurrentIPAddress()
        {
            // Adapters are taken in the order GetAllNetworkInterfaces lists them, so with several
            // active Wi-Fi adapters the first one listed wins.
            NetworkInterface wifi = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && n.OperationalStatus == OperationalStatus.Up);
            return wifi?.GetIPProperties().GatewayAddresses
                .Select(g => g.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString();
        }
    }
}
