using Welterel;
using Welterel.Properties;
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;

namespace Lib
{
    public class frps
    {
        public static bool is_run;

        private static void frpc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            

            
            if (!string.IsNullOrEmpty(e.Data))
            {
                Console.WriteLine(e.Data);

                if (e.Data.IndexOf("[" + Data.server.sub + "] start error") != -1)
                {
                    if (e.Data.IndexOf("[" + Data.server.sub + "] start error: router config conflict") != -1)
                    {
                        
                        MainWindow.form_main.Status_Text("服务被占用", System.Windows.Media.Colors.Red);
                        MainWindow.form_main.ShowBox("服务启动失败\r\n您可以尝试重新启动服务,如不成功可尝试修复\r\n当前账号可能在其他机器上有服务在线", Panuon.UI.Silver.DefaultButton.One, Panuon.UI.Silver.MessageBoxIcon.Warning, System.Windows.MessageBoxButton.OK, "提示");
                        

                        frps.stopFrps();

                        return;
                    }
                    

                    MainWindow.form_main.Status_Text("服务启动失败", System.Windows.Media.Colors.Red);
                    MainWindow.form_main.ShowBox("服务启动失败,建议您修复服务后重试!", Panuon.UI.Silver.DefaultButton.One, Panuon.UI.Silver.MessageBoxIcon.Warning, System.Windows.MessageBoxButton.OK, "提示");
                    frps.stopFrps();

                    return;
                }

                if (e.Data.IndexOf("[" + Data.server.sub + "] start proxy success") != -1)
                {

                    frps.is_run = true;
                    MainWindow.form_main.Status_Text("加入广域网成功", System.Windows.Media.Colors.YellowGreen);
                    MainWindow.form_main.ShowBox("穿透服务启动成功", Panuon.UI.Silver.DefaultButton.One, Panuon.UI.Silver.MessageBoxIcon.Success, System.Windows.MessageBoxButton.OK, "提示");
                 
                    if (!HttpServer.is_run)
                    {
                        HttpServer httpServer = new HttpServer(8089);
                        httpServer.Start();
                    }



                }


            }
        }

        public static void startFrps()
        {

            if (Data.server.route == "")
            {
                MainWindow.form_main.Status_Text("节点获取失败", System.Windows.Media.Colors.Red);
                frps.stopFrps();
                return;
            }


            MainWindow.form_main.Status_Text("启动服务中...", System.Windows.Media.Colors.YellowGreen);

            string welterel_temp_path = System.Environment.GetEnvironmentVariable("TEMP") + "\\";

            if (welterel_temp_path == "" || welterel_temp_path == null)
            {
                welterel_temp_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            }
            Console.WriteLine(welterel_temp_path);
            if (File.Exists(welterel_temp_path + "jiliuconf"))
            {
                File.Delete(welterel_temp_path + "jiliuconf");
            }

            string conftext = Resources.welterel_client_conf;
            conftext = conftext.Replace("_PORT_", Data.server.sub);
            conftext = conftext.Replace("_CONNIP_", Data.server.route);


            File.WriteAllText(welterel_temp_path + "jiliuconf", conftext);

            if (!File.Exists(welterel_temp_path + "welterelServer.exe"))
            {
                File.WriteAllBytes(welterel_temp_path + "welterelServer.exe", Resources.welterelServer);
            }

            string bat_path = welterel_temp_path + "server.bat";
            if (File.Exists(bat_path))
            {
                File.Delete(bat_path);
            }
            File.WriteAllText(bat_path, @"cd /d " + welterel_temp_path + "\r\n" + "welterelServer.exe -c jiliuconf");

            if (File.Exists(bat_path))
            {
                Function.ExcuteDosCommand(bat_path, new DataReceivedEventHandler(frpc_OutputDataReceived));

                File.Delete(bat_path);
                File.Delete(welterel_temp_path + "jiliuconf");
               
            }

        }

        public static void stopFrps()
        {

            try
            {

                MainWindow.form_main.Status_Text("正在退出广域网...", System.Windows.Media.Colors.Orange);

                Process[] processes = Process.GetProcesses();
                //遍历当前正在运行的进程  然后将其杀死
                foreach (Process item in processes)
                {
                    //根据进程名称判断是否为服务进程
                    if (item.ProcessName.Contains("welterelServer"))
                    {
                        Console.WriteLine("线程存在,结束！");
                        is_run = false;
                        item.Kill();
                        item.Close();
                        MainWindow.form_main.Status_Text("结束相关服务中...", System.Windows.Media.Colors.Orange);
                        break;
                    }



                }
                MainWindow.form_main.Status_Text("已停止分享", System.Windows.Media.Colors.Silver);
                if(Welterel.Pages.share.form_main != null)
                {
                    Welterel.Pages.share.form_main.Dispatcher.Invoke(new Action(() =>
                    {
                        Welterel.Pages.share.form_main.checks.IsChecked = false;
                    }));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("结束异常：" + e.Message);
            }
        }




    }

    
    class DirectoryList
    {
        /// <summary>
        /// 文件夹集合（获取指定目录中的所有空子目录名）
        /// </summary>
        static System.Collections.ArrayList directorysList = new System.Collections.ArrayList();
        public static System.Collections.ArrayList DirectorysList { set { directorysList = value; } get { return directorysList; } }

        /// <summary>
        /// 文件集合 (获取指定目录每级下面的所有文件名)
        /// </summary>
        static System.Collections.ArrayList fileList = new System.Collections.ArrayList();
        public static System.Collections.ArrayList FileList { set { fileList = value; } get { return fileList; } }

        /// <summary>
        /// 递归获取目录下的文件和空文件夹
        /// </summary>
        /// <param name="sourcePath"></param>
        public static void GetDirectory(string sourcePath)
        {

            if (Directory.Exists(sourcePath))
            {
                string[] files = Directory.GetFileSystemEntries(sourcePath);
                //判断是文件还是文件夹

                for (int i = 0; i < files.Length; i++)
                {

                    if (File.Exists(files[i]))
                    {
                        FileList.Add(files[i]);
                    }
                    else if (Directory.GetDirectories(files[i]).Length == 0)
                    {
                        DirectorysList.Add(files[i]);

                    }
                    GetDirectory(files[i]);

                }
            }
        }
    }
}
