using System.IO;

namespace Welterel.Properties
{
    // 嵌入的资源：frp 客户端配置与客户端程序（见 Welterel.csproj）
    internal class Resources
    {
        internal static string welterel_client_conf
        {
            get { return new StreamReader(Read("welterel_client_conf")).ReadToEnd(); }
        }

        internal static byte[] welterelServer
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                Read("welterelServer").CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static Stream Read(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream(name);
        }
    }
}
