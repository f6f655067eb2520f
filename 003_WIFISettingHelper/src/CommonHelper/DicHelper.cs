using System.IO;

namespace BB.CommonHelper
{
    /// <summary>
    /// 文件夹帮助类
    /// </summary>
    public static class DicHelper
    {
        /// <summary>
        /// 文件夹不存在时创建；clear 为 true 时先清空已有的文件夹
        /// </summary>
        public static void CreateDic(string path, bool clear)
        {
            if (clear && Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
        }
    }
}
