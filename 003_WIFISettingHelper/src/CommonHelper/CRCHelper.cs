using System.Text;

namespace BB.CommonHelper
{
    /// <summary>
    /// CRC 校验帮助类
    /// </summary>
    public static class CRCHelper
    {
        /// <summary>
        /// 文本字节（utf8 为 true 时 UTF-8，否则 ASCII）的 CRC-16/MODBUS 两字节，highFirst 为 true 时高字节在前
        /// </summary>
        public static byte[] AddCRC16ByString(string text, bool utf8, bool highFirst)
        {
            byte[] data = utf8 ? Encoding.UTF8.GetBytes(text) : Encoding.ASCII.GetBytes(text);
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            byte high = (byte)(crc >> 8);
            byte low = (byte)crc;
            return highFirst ? new[] { high, low } : new[] { low, high };
        }
    }
}
