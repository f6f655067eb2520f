using System;
using System.IO;
using Newtonsoft.Json;

namespace BB.CommonHelper
{
    /// <summary>
    /// 配置基类：以 JSON 文件读写配置
    /// </summary>
    public class ConfigBase
    {
        /// <summary>
        /// 配置文件路径
        /// </summary>
        protected string filePath;

        /// <summary>
        /// 读取 filePath 处的 JSON 为新的 T；文件不存在或无法读取时返回 null
        /// </summary>
        public T Init<T>() where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 以缩进 JSON 写入 filePath
        /// </summary>
        public void Save()
        {
            File.WriteAllText(filePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
