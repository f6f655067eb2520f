/*
 * Formats bytes as one contiguous hex string of two digits per byte, for example {0x4B, 0x37}
 * gives "4B37", or "4b37" when lower is true.
 */
using System.Text;

namespace BB.CommonHelper
{
    /// <summary>
    /// 字节帮助类
    /// </summary>
    public static class ByteHelper
    {
        /// <summary>
        /// 字节转为不带分隔符的十六进制字符串，lower 为 false 时大写
        /// </summary>
        public static string ToHexStrFromByteWithOutEmpty(byte[] data, bool lower)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
                sb.Append(b.ToString(lower ? "x2" : "X2"));
            return sb.ToString();
        }
    }
}
