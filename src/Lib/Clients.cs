using Welterel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace Lib
{
    /// <summary>
    /// c#客户端操作
    /// </summary>
    public class Clients
    {
        public static List<String> GetLocalIpAddress(String netType)
        {
            IPAddress[] AddressList = Dns.GetHostAddresses(Dns.GetHostName());
            List<String> localIP = new List<String>();
            if (netType == String.Empty)
            {
                for (int i = 0; i < AddressList.Length; i++)
                {
                    //获取所有IP地址
                    localIP.Add(AddressList[i].ToString());
                }
            }
            else
            {
                for (int i = 0; i < AddressList.Length; i++)
                {
                    //判断地址类型是否匹配
                    if (AddressList[i].AddressFamily.ToString() == netType)
                    {
                        localIP.Add(AddressList[i].ToString());
                    }
                }
            }
            return localIP;

        }

        //远程连接获取主机名
        public static string getHostName(String IP)
        {
            string broker = "";            
            try
            {
                IPHostEntry hostInfo = Dns.GetHostEntry(IP);              
                if (hostInfo.HostName != "")
                {
                    broker = hostInfo.HostName;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("获取主机名失败:"+e.Message);
            }



            return broker;
        }

        //上线程序
        public void go_online()
        {
            List<string> iplist = Clients.GetLocalIpAddress("InterNetwork");
            string ip = "";

            foreach (string c in iplist)
            {
                if (!c.StartsWith("0"))
                {
                    ip = c;
                    break;
                }
                Console.WriteLine("IP:"+c+"===="+ Clients.getHostName(c));
            }
            if (ip == "")
            {
                MainWindow.form_main.Status_Text("获取局域网IP失败", System.Windows.Media.Colors.Orange);
            }
   

            MainWindow.form_main.Status_Text("正在初始化...", System.Windows.Media.Colors.Orange);

            //计算机账号
            string name = Environment.UserName;
            //硬盘信息
            string disk_id = GetDiskID();
            //发送服务器未加密数据
            string jsonstr = JsonConvert.SerializeObject(new Dictionary<string, string> { { "name", name }, { "disk_id", disk_id }, { "os", Tool.get_OSVersion() }, { "uid", Data.User.userid }, { "hostname",Dns.GetHostName() }, {"local_ip",ip}});

            //加密数据
            jsonstr = Tool.DesEncrypt(jsonstr, Tool.GetKeyMd5Hash(Function.keys));

            Console.WriteLine("加密的内容：" + jsonstr);

            Dictionary<string, string> postdatastr = new Dictionary<string, string>();

            postdatastr.Add("info", jsonstr);

            string result = Tool.Post(Data.server.host + "index/getPort", postdatastr);


            if (result == "ok")
            {
                MainWindow.form_main.Status_Text("连接服务成功", System.Windows.Media.Colors.Green);
            }
            else
            {
                MainWindow.form_main.Status_Text("连接服务失败", System.Windows.Media.Colors.Red);
            }



        }



        //获取硬盘信息
        private static string GetDiskID()
        {

            String HDid = "";
            try
            {
                System.Management.ManagementClass media_class = new System.Management.ManagementClass("Win32_PhysicalMedia");
                System.Management.ManagementObjectCollection medias = media_class.GetInstances();
                foreach (System.Management.ManagementObject mo in medias)
                {
                    HDid = mo.Properties["SerialNumber"].Value.ToString();
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("获取硬盘异常：" + e.Message);
            }
            if (HDid == "")
            {
                HDid = "error";
            }

            return HDid;

        }





    }









}
