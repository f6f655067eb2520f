/*
 * Carries an endpoint and the latest received bytes to the socket event handlers.
 */
using System;

namespace LORNEREX.SocketHelper
{
    class SocketInfo : EventArgs
    {
        // 端口号
        public int Port { get; set; }

        // IP地址
        public string ServerIpAddress { get; set; }
        public byte[] Datas { get; set; }
    }
}
