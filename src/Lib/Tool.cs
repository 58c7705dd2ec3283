using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;

namespace Lib
{
    public class Tool
    {
        //POST表单，失败返回空
        public static string Post(string url, Dictionary<string, string> param)
        {
            try
            {
                List<string> pairs = new List<string>();
                foreach (KeyValuePair<string, string> item in param)
                {
                    pairs.Add(WebUtility.UrlEncode(item.Key) + "=" + WebUtility.UrlEncode(item.Value));
                }
                byte[] data = Encoding.UTF8.GetBytes(string.Join("&", pairs));
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                return Read(request);
            }
            catch (Exception e)
            {
                Console.WriteLine("POST失败：" + url + "===" + e.Message);
                return "";
            }
        }

        //GET请求，失败返回空
        public static string Get(string url)
        {
            try
            {
                return Read((HttpWebRequest)WebRequest.Create(url));
            }
            catch (Exception e)
            {
                Console.WriteLine("GET失败：" + url + "===" + e.Message);
                return "";
            }
        }

        private static string Read(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        //DES密钥：MD5的前8位
        public static string GetKeyMd5Hash(string key)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", "").Substring(0, 8);
            }
        }

        //DES加密，结果为Base64
        public static string DesEncrypt(string str, string key)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                byte[] keys = Encoding.ASCII.GetBytes(key);
                byte[] data = Encoding.UTF8.GetBytes(str);
                return Convert.ToBase64String(des.CreateEncryptor(keys, keys).TransformFinalBlock(data, 0, data.Length));
            }
        }

        //DES解密，失败返回空
        public static string DesDecrypt(string str, string key)
        {
            try
            {
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    byte[] keys = Encoding.ASCII.GetBytes(key);
                    byte[] data = Convert.FromBase64String(str);
                    return Encoding.UTF8.GetString(des.CreateDecryptor(keys, keys).TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("解密失败：" + e.Message);
                return "";
            }
        }

        public static string Base64Encode(string str)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }

        public static string Base64Decode(string str)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }

        //时间戳转本地时间
        public static string toTime(string timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(long.Parse(timestamp)).LocalDateTime.ToString("yyyy-MM-dd HH:mm");
        }

        //文件大小，如 300KB、12.5MB
        public static string GetFileSize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = size;
            int i = 0;
            while (value >= 1024 && i < units.Length - 1)
            {
                value /= 1024;
                i++;
            }
            return Math.Round(value, 1) + units[i];
        }

        //网络资源是否可用
        public static bool HttpFileExist(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("资源检测失败：" + url + "===" + e.Message);
                return false;
            }
        }

        public static void SaveBitmapImageIntoFile(BitmapImage bitmapImage, string filePath)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }

        public static string get_OSVersion()
        {
            return Environment.OSVersion.ToString();
        }
    }
}
