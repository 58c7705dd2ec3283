using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Welterel;

namespace Lib
{
    //分享文件服务：GET /?qs=文件完整路径的MD5&d=1
    public class HttpServer
    {
        public static bool is_run;
        private readonly TcpListener listener;

        public HttpServer(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
        }

        public void Start()
        {
            listener.Start();
            is_run = true;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(o => Serve(client));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream);
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    Dictionary<string, string> query = Query(request.Length > 1 ? request[1] : "");
                    if (!query.ContainsKey("qs") || query["qs"] == "")
                    {
                        Send(stream, "400 Bad Request", "Content-Length: 0");
                        return;
                    }
                    string path = Data.User.sharefile.Find(item => Md5(item) == query["qs"]);
                    if (path == null || !File.Exists(path))
                    {
                        Send(stream, "405 Method Not Allowed", "Content-Length: 0");
                        return;
                    }
                    string name = Path.GetFileName(path);
                    string type = query.ContainsKey("d") ? "application/octet-stream\r\nContent-Disposition: attachment; filename*=UTF-8''" + Uri.EscapeDataString(name) : content_type(name);
                    using (FileStream file = File.OpenRead(path))
                    {
                        Send(stream, "200 OK", "Content-Type: " + type + "\r\nContent-Length: " + file.Length);
                        file.CopyTo(stream);
                    }
                    Console.WriteLine("文件已发送：" + path);
                    try
                    {
                        add_log(name, ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("记录日志失败：" + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("分享服务异常：" + e.Message);
            }
        }

        private static void Send(Stream stream, string status, string headers)
        {
            byte[] head = Encoding.UTF8.GetBytes("HTTP/1.1 " + status + "\r\n" + headers + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
        }

        private static Dictionary<string, string> Query(string target)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            int start = target.IndexOf('?');
            foreach (string pair in start < 0 ? new string[0] : target.Substring(start + 1).Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            return query;
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }

        private static string content_type(string name)
        {
            return System.Web.MimeMapping.GetMimeMapping(name);
        }

        //下载记录
        private static void add_log(string filename, string duser)
        {
            MainWindow.form_main.Dispatcher.Invoke(() =>
            {
                Welterel.Pages.LogPage.custdata.Add(new Welterel.Pages.LogPage.Customer { filename = filename, duser = duser, dtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
            });
        }
    }
}
