/*
 * Coordinates the client's file exchange with a server: searching, setting up and running
 * downloads, publishing the local share list, uploading to a configured cloud, and a heartbeat
 * loop, plus helpers for pings, timestamps, random strings, shell commands and saving images.
 * Server replies are decoded in a fixed order: DES-decrypt with the key derived from keys, then
 * Base64-decode, then parse the JSON. UI state sits in static collections on the pages (results,
 * share, download) and is changed only through each page's Dispatcher, while network and disk work
 * runs on the calling thread or the ThreadPool. A download flows from send_downinfo, which adds a
 * row to Pages.download.custdata, to DownloadFile on the ThreadPool, which finds that row by its
 * Id.
 */
using FluentFTP;
using Welterel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;
using Qiniu.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Pages = Welterel.Pages;
using Common = Welterel.Common;

namespace Lib {
    public class Function {
        /// <summary>
        /// Passed through Tool.GetKeyMd5Hash before every DES encrypt and decrypt in this class, so
        /// requests and replies only decode when the server derives its key from the same value.
        /// </summary>
        public static string keys = "YOUR_DES_KEY";
        /// <summary>
        /// Picks the download source for a file, asks the user where to save it, adds a progress
        /// row and queues DownloadFile. The dialog runs on the calling thread, so it must be called
        /// from a thread that can show a window.
        /// </summary>
        public static void send_downinfo(Data.file_item finfo) {
            string url;
            Console.WriteLine("开始下载,Type:"+finfo.types);
            // Only ids that parse to a positive number go on; zero or less returns silently, and a
            // non-numeric id throws FormatException out of this method, because this parse sits
            // outside every try.
            if (int.Parse(finfo.id) > 0) {
                string name = finfo.filename;
                // Type "1" downloads straight from finfo.url; any other type first asks the server
                // to create a download source.
                if (finfo.types == "1") {
                    try {
                        Microsoft.Win32.SaveFileDialog savefiledialog = new Microsoft.Win32.SaveFileDialog();
                        savefiledialog.FilterIndex = 1;
                        savefiledialog.RestoreDirectory = true; //保存对话框是否记忆上次打开的目录
                        savefiledialog.FileName = name;
                        bool? result = savefiledialog.ShowDialog();
                        if (result == true) {
                            Common.Function.loadview("download");
                            string localFilePath = savefiledialog.FileName; //获得文件保存路径
                            // The row is added and last_id incremented inside Dispatcher.Invoke,
                            // so ids are handed out on the UI thread one at a time; DownloadFile
                            // later finds the row by this id. The provmax of 100 is replaced by
                            // the real byte length once the response arrives.
                            Pages.download.form_main.Dispatcher.Invoke(() => {
                                finfo.fullpath = localFilePath;
                                int id = ++Pages.download.last_id;
                                Pages.download.custdata.Add(new Pages.download.Customer { filename = finfo.filename, speed="0KB/S", provalue=0 , provmax = 100,status1 = "取消",is_run=true ,icon1 ="&#xf057;",FileItem=finfo,Id = id });
                                ThreadPool.QueueUserWorkItem((o) => {
                                    DownloadFile(id, finfo.url, localFilePath);
                                });
                            });

                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("下载异常："+e.Message + e.StackTrace);
                    }
                } else
                {
                    // Both the file id and the user id are offset by 1024 and Base64-encoded
                    // twice; for example file id 5 is sent as the double encoding of "1029".
                    int qs = int.Parse(finfo.id) + 1024;
                    int u = int.Parse(Data.User.userid);
                    u = u + 1024;
                    url = Data.server.host + "index/create_download?qs=" + Tool.Base64Encode(Tool.Base64Encode(qs.ToString())) + "&u=" + Tool.Base64Encode(Tool.Base64Encode(u.ToString()));
                    Console.WriteLine("url:" + url);
                    string content = Tool.Get(url);
                    Console.WriteLine("请求结果：" + content);
                    // An empty reply ends the method with no message to the user.
                    if (content != "") {
                        content = Tool.DesDecrypt(content, Tool.GetKeyMd5Hash(keys)); //解密
                        Console.WriteLine("解密信息：" + content);
                        // The decrypted text is itself Base64 and must decode to a JSON object.
                        JObject jo = (JObject)JsonConvert.DeserializeObject(Tool.Base64Decode(content));
                        if (jo.Count > 0) {
                            // An empty url means the server found no source; the error box is
                            // shown and the save dialog is never opened.
                            if (jo["url"].ToString() == "") {
                                Pages.results.form_main.Dispatcher.Invoke(() => {
                                    MainWindow.form_main.ShowBox("获取下载源失败!", DefaultButton.OK, MessageBoxIcon.Error, MessageBoxButton.OK, "提示");
                                });
                                return;
                            }
                            string lanip = jo["local_ip"].ToString();
                            string lanname = jo["hostname"].ToString();
                            bool is_lan = false;
                            // The LAN route is only tried when the reply gives both local_ip and
                            // hostname, and it is chosen only if a TCP connect to that IP on port
                            // 8089 succeeds and the name resolved for the IP equals the reported
                            // hostname.
                            if (lanip != "" && lanname != "") {
                                try {
                                    IPEndPoint point = new IPEndPoint(IPAddress.Parse(lanip), 8089);
                                    Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                    socket.Connect(point); //链接
                                    if (Clients.getHostName(lanip) == lanname) {
                                        is_lan = true;
                                        Console.WriteLine("是局域网IP", lanip);
                                    } else {
                                        Console.WriteLine("非局域网IP", lanip);
                                    }
                                }
                                catch (SocketException ex)
                                {
                                    is_lan = false;
                                    // 10061 is the Winsock connection-refused code, so a refused
                                    // connection skips the message line but still logs the
                                    // failure.
                                    if (ex.ErrorCode != 10061) {
                                        Console.WriteLine(ex.Message);
                                    }
                                    Console.WriteLine("连接{0}失败", lanip);
                                }
                            }
                            if (is_lan) {
                                url = "http://" + lanip + ":8089/?qs=" + jo["md5"]?.ToString() + "&d=1";
                            } else {
                                url = "http://" + jo["url"]?.ToString() + "." + Data.server.route + ":" + Data.server.route_port + "/?qs=" + jo["md5"]?.ToString() + "&d=1";
                            }

                            Console.WriteLine("请求的地址：" + url);
                            try {
                                Microsoft.Win32.SaveFileDialog savefiledialog = new Microsoft.Win32.SaveFileDialog();
                                savefiledialog.FilterIndex = 1;
                                savefiledialog.RestoreDirectory = true; //保存对话框是否记忆上次打开的目录
                                savefiledialog.FileName = name;
                                bool? result = savefiledialog.ShowDialog();
                                if (result == true)
                                {
                                    Common.Function.loadview("download");
                                    string localFilePath = savefiledialog.FileName; //获得文件保存路径
                                    Pages.download.form_main.Dispatcher.Invoke(() => {
                                        finfo.fullpath = localFilePath;
                                        int id = ++Pages.download.last_id;
                                        Pages.download.custdata.Add(new Pages.download.Customer { filename = finfo.filename, speed = "0KB/S", provalue = 0, provmax = 100, status1 = "取消", is_run = true, icon1 = "&#xf057;", FileItem = finfo, Id = id });
                                        ThreadPool.QueueUserWorkItem((o) => {
                                            DownloadFile(id, url, localFilePath);
                                });
                                    });

                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine("下载异常：" + e.Message + e.StackTrace);
                            }
                        }
                    }
                }
            }
        }
        //搜索
        public static void search() {
            // The home page search box takes precedence; the top bar box is used only when the
            // home box is empty.
            string keyword = "";
            if (Pages.HomePage.form_main.search_box.Text != "") {
                keyword = Pages.HomePage.form_main.search_box.Text;
            } else if (MainWindow.form_main.top_search.Text != "") {
                keyword = MainWindow.form_main.top_search.Text;
            }
            if (keyword != "") {
                string extname = "";
                // With fewer than six entries in ExtensionMap their values are joined with no
                // separator into ext; with six or more, ext is sent as an empty string.
                if (Pages.HomePage.ExtensionMap.Count < 6)
                {
                    foreach (KeyValuePair<string, string> item in Pages.HomePage.ExtensionMap)
                    {
                        extname += item.Value;
                    }
                }
                Dictionary<string, string> param = new Dictionary<string, string>
                {
                    { "keyword", WebUtility.UrlEncode(keyword) },
                    { "ext", extname }
                };
                string con = Tool.Post(Data.server.host + "index/getlist", param);
                // An empty reply shows the no-results box; a non-empty reply holding an empty
                // array still opens the results page with a count of 0.
                if (con != "") {
                    MainWindow.form_main.Dispatcher.Invoke(() => {
                        // Clearing before the loop keeps custdata indexes equal to i, which the
                        // isshow lines below depend on.
                        Pages.results.custdata.Clear();
                    });
                    Common.Function.loadview("results");
                    Console.WriteLine("返回内容：" + con);
                    con = Tool.DesDecrypt(con, Tool.GetKeyMd5Hash(keys)); //解密
                    con = Tool.Base64Decode(con);
                    JArray jarr = (JArray)JsonConvert.DeserializeObject(con);
                    Console.WriteLine(jarr);
                    // Matched exactly against the item's ext field, leading dot included and
                    // case-sensitive.
                    List<string> video_list = new List<string> { ".mp4", ".avi", ".mp3", ".webm" };
                    for (int i = 0; i < jarr.Count; i++) {
                        // Invoke is synchronous, so each row is added and its isshow set before
                        // the next i, and the captured i is still the current one.
                        Pages.results.form_main.Dispatcher.Invoke(() => {
                            Pages.results.custdata.Add(new Pages.results.Customer { filename = jarr[i]["filename"].ToString(), size = jarr[i]["size"].ToString(), update = Tool.toTime(jarr[i]["update_time"].ToString()), isgrade = jarr[i]["is_grade"].ToString(), item = jarr[i].ToObject<Data.file_item>() });
                            if (video_list.Contains(jarr[i]["ext"].ToString()))
                            {
                                Pages.results.custdata[i].isshow = "Visible";
                            }
                            else {
                                Pages.results.custdata[i].isshow = "Hidden";
                            }
                        });
                    }
                    //更新统计信息
                    Pages.results.form_main.Dispatcher.Invoke(() => {
                        // The count is set both in the sentence and as MatchText, so the number
                        // itself can be picked out in the text.
                        Pages.results.form_main.res_text.Text = "一共搜索到" + jarr.Count.ToString() + "个结果";
                        Pages.results.form_main.res_text.MatchText = jarr.Count.ToString();
                    });
                } else
                {
                    MainWindow.form_main.ShowBox("没有任何结果", DefaultButton.OK, MessageBoxIcon.Info, MessageBoxButton.OK, "提示");
                }
            } else {
                MainWindow.form_main.ShowBox("请输入搜索内容", DefaultButton.OK, MessageBoxIcon.Info, MessageBoxButton.OK, "提示");
            }
        }

        //获取类型
        public static string getExt(string name) {
            // Returns a pipe-separated list that ends in "|"; an unknown name returns an empty
            // string, and "rm" appears in both the mp3 and video lists.
            string extstr = "";
            switch (name) {
                case "image":
                    extstr = "bmp|jpg|jpeg|png|tif|gif|pcx|exif|fpx|svg|psd|";
                    break;
                case "mp3":
                    extstr = "mp3|wma|rm|wav|midi|ape|flac|";
                    break;
                case "video":
                    extstr = "wmv|asf|asx|rm|rmvb|mp4|3gp|mov|m4v|avi|dat|mkv|flv|vob|";
                    break;
                case "doc":
                    extstr = "doc|docx|xls|xlsx|txt|";
                    break;
                case "rar":
                    extstr = "rar|zip|7z|CAB|ARJ|LZH|tag|gz|";
                    break;
                case "exe":
                    extstr = "exe|vbs|bat|sys|com|msi|";
                    break;
                default:
                    break;
            }
            return extstr;
        }
        //更新分享列表
        public static void updateShare(bool is_del = false, string path = "")
        {
            // Merges the paths stored in the Share file into Data.User.sharefile, can drop one
            // path, then writes the list back. Nothing happens when the file is missing or empty,
            // including the removal.
            if (File.Exists("Share"))
            {
                try
                {
                    string con = File.ReadAllText("Share");
                    if (con != "")
                    {
                        JArray share_files = (JArray)JsonConvert.DeserializeObject(con);
                        for (int i = 0; i < share_files.Count; i++)
                        {
                            // Duplicates and paths no longer on disk are skipped, so a rewrite
                            // drops shared files that have since been deleted.
                            if (!Data.User.sharefile.Contains(share_files[i].ToString()) && File.Exists(share_files[i].ToString()))
                            {
                                Data.User.sharefile.Add(share_files[i].ToString());
                            }
                        }
                        // Removal happens after the merge, so a path read from the file is still
                        // removed.
                        if (is_del)
                        {
                            Console.WriteLine(@"移除："+path);
                            Data.User.sharefile.Remove(path);
                        }
                        // When the list ends up empty the Share file is deleted instead of being
                        // written as an empty array.
                        if (Data.User.sharefile.Count > 0)
                        {
                            File.WriteAllText("Share", JsonConvert.SerializeObject(Data.User.sharefile));
                        }
                        else
                        {
                            Data.User.sharefile.Clear();
                            File.Delete("Share");
                        }
                        Console.WriteLine(@"重新写出");
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("记录分享异常:" + e.Message);
                    MainWindow.form_main.ShowBox("记录分享异常!", DefaultButton.OK, MessageBoxIcon.Error, MessageBoxButton.OK, "提示");
                }
            }
        }
        //生成JSON文本
        public static void PushFile()
        {
            try
            {
                // An empty result means no files to share; the user is told and nothing is posted.
                string json = Files.create_file_json();
                if (json == "")
                {
                    MainWindow.form_main.ShowBox("没有寻找到任何文件!", DefaultButton.OK, MessageBoxIcon.Info, MessageBoxButton.OK, "提示");
                    return;
                }
                Dictionary<string, string> param = new Dictionary<string, string>();
                // Only the JSON is DES-encrypted; the user id goes as plain double Base64.
                json = Tool.DesEncrypt(json, Tool.GetKeyMd5Hash(keys));
                param.Add("json",json);
                // The offset here is 1000, not the 1024 used for downloads; user id 42 is sent as
                // the double encoding of "1042".
                int u = int.Parse(Data.User.userid);
                u = u + 1000;
                param.Add("u", Tool.Base64Encode(Tool.Base64Encode(u.ToString())));
                string content = Tool.Post(Data.server.host + "index/updatelist", param);
                if (content != "")
                {
                    content = Tool.DesDecrypt(content, Tool.GetKeyMd5Hash(keys)); //解密
                    content = Tool.Base64Decode(content);
                    // The reply lists the shared files as the server recorded them, and the share
                    // grid is rebuilt from it rather than from the local list.
                    JArray share_files = (JArray)JsonConvert.DeserializeObject(content);
                    Pages.share.form_main.Dispatcher.Invoke(() => {
                        Pages.share.custdata.Clear();
                    });
                    for (int i = 0; i < share_files.Count; i++)
                    {
                        Pages.share.form_main.Dispatcher.Invoke(() => {
                            Pages.share.custdata.Add(new Pages.share.Customer { filename = share_files[i]["file"].ToString(), size = share_files[i]["size"].ToString(), update = Tool.toTime(share_files[i]["update_time"].ToString()) ,info=share_files[i].ToObject<Data.share_file>() });
                        });
                        // Each listed file is also stored through model.add_share with its server
                        // id and full path, so the local record follows the server's list.
                        model.add_share(share_files[i]["id"].ToString(), share_files[i]["full"].ToString(), ""); //自动添加进数据库
                    }
                    // The empty-state image and the grid swap visibility according to whether any
                    // file came back.
                    if (share_files.Count > 0)
                    {
                        Pages.share.form_main.Dispatcher.Invoke(() => {
                            Pages.share.form_main.null_image.Visibility = Visibility.Hidden;
                            Pages.share.form_main.DG1.Visibility = Visibility.Visible;
                            Pages.share.form_main.checks.IsChecked = true;
                        });
                    }
                    else
                    {
                        Pages.share.form_main.Dispatcher.Invoke(() => {
                            Pages.share.form_main.null_image.Visibility = Visibility.Visible;
                            Pages.share.form_main.DG1.Visibility = Visibility.Hidden;
                            Pages.share.form_main.checks.IsChecked = false;
                        });
                    }
                    // The first successful push starts frps on the ThreadPool; later pushes only
                    // report the update in the status bar.
                    if (!frps.is_run)
                    {
                        ThreadPool.QueueUserWorkItem((o) => {
                            frps.startFrps();
                        });
                    }
                    else
                    {
                        MainWindow.form_main.Status_Text("已更新分享", Colors.Green);
                    }
                }
                else
                {
                    // 4002 is the status shown when the server returns an empty reply.
                    MainWindow.form_main.Status_Text("分享文件失败:4002", Colors.Red);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("推送异常:" + e.StackTrace);
                MainWindow.form_main.ShowBox("推送异常!", DefaultButton.OK, MessageBoxIcon.Error, MessageBoxButton.OK, "提示");
            }
} 
        //推送到云端
        public static void PushFileToCloud() {
            try {
                // cloud_name picks the uploader; any other name uploads nothing.
                string cloud_name = Data.server.cloud_name;
                switch (cloud_name) {
                    case "七牛云":
                        // Each file is queued as its own ThreadPool item, so uploads run
                        // concurrently in no set order, and the try here only covers the queuing,
                        // not the uploads.
                        foreach (var item in Data.User.uploadfile)
                        {
                            ThreadPool.QueueUserWorkItem((o) => {
                                // Only the Qiniu upload takes a bucket; every branch uploads under
                                // the bare file name without its folder.
                                Cloud.postQiniu(Data.server.CLOUD_Bucket, Path.GetFileName(item), item);
                            });
                        }
                        break;
                    case "阿里云":
                        foreach (var item in Data.User.uploadfile)
                        {
                            ThreadPool.QueueUserWorkItem((o) => {
                                Cloud.postAliyun(Path.GetFileName(item), item);
                            });
                        }
                        break;
                    case "腾讯云":
                        foreach (var item in Data.User.uploadfile)
                        {
                            ThreadPool.QueueUserWorkItem((o) => {
                                Cloud.postTencent(Path.GetFileName(item), item);
                            });
                        }
                        break;
                    case "FTP":
                        foreach (var item in Data.User.uploadfile)
                        {
                            ThreadPool.QueueUserWorkItem((o) => {
                                Cloud.postFtp(Path.GetFileName(item), item);
                            });
                        }
                        break;
                    default:
                        break;
                }
            } catch (Exception e) {
                Console.WriteLine(e.Message);
            }
        }
		//监控服务心跳包
		public static void check_heart() {
			// Never returns while logged in, so it is meant to run on its own thread. Login is
			// checked only at the top of each round, so after islogin turns false the loop can
			// keep sleeping for up to 25 seconds.
			while (true) {
                if (!Data.User.islogin) {
                    //退出
                    break;
                }
                // The heartbeat is skipped while there is no token, and the server's reply is
                // ignored.
                if (Data.server.token != "") {
                    Console.WriteLine("发送心跳包");
                    Tool.Get(Data.server.host + "user/checkInfo?token="+Data.server.token);
                }
                System.Threading.Thread.Sleep(25000);
            }
        }

        /// <summary>
        /// Streams URL into filename in 1 KB chunks, updating the row with the given id as it goes.
        /// A one-second timer reports speed, row.is_run acts as the cancel flag, and completion is
        /// detected when the bytes read equal the response length.
        /// </summary>
        public static void DownloadFile(int id,string URL,string filename) {
            Console.WriteLine("开始下载，Id:" + id.ToString());
            try {
                // First throws when no row has this id; the catch below then only logs it and
                // nothing is downloaded.
                Pages.download.Customer row = Pages.download.form_main.Dispatcher.Invoke(() => Pages.download.custdata.First(c => c.Id == id));
                long downlength = 0;
                long lastlength = 0;
                int totalseconds = 0;
                HttpWebRequest Myrq = (HttpWebRequest)HttpWebRequest.Create(URL);
                HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse();
                // provmax and provalue are both byte counts cast to int, so the bar fills in
                // bytes.
                long totalBytes = myrp.ContentLength; 
                Pages.download.form_main.Dispatcher.Invoke(() => {
                    row.provmax = (int)totalBytes;
                    Pages.download.form_main.DownloadGrid.Items.Refresh();
                });
                Stream st = myrp.GetResponseStream();
                Stream so = new FileStream(filename, FileMode.Create);
                long totalDownloadedByte = 0;
                byte[] by = new byte[1024];
                // The first chunk is read before the loop; a read of 0 means the stream has ended
                // and stops the loop.
                int osize = st.Read(by, 0, by.Length);
                System.Timers.Timer timer1 = new System.Timers.Timer();
                // Each tick reports bytes since the previous tick in KB, for example 512000 bytes
                // gives "500KB/S", and counts one second toward the final average.
                timer1.Elapsed += new ElapsedEventHandler((obj, eventArg) => {
                    if (!row.is_run)
                    {
                        timer1.Stop();
                        timer1.Dispose();
                    }
                    string speedstr = ((downlength - lastlength) / 1024).ToString() + "KB/S";
                    lastlength = downlength;
                    Console.WriteLine("计算："+ speedstr);
                    Pages.download.form_main.Dispatcher.Invoke(() => {
                        row.speed = speedstr;
                        Pages.download.form_main.DownloadGrid.Items.Refresh();
                    });
                    totalseconds++;
                });//设置定时器事件
                timer1.Interval = 1000;
                timer1.AutoReset = true;
                timer1.Start();
                while (osize > 0)
                {
                    // is_run is checked before each chunk is written; on cancel the row is removed
                    // from the grid and the file keeps whatever was written so far.
                    if (!row.is_run)
                    {
                        //退出
                        try
                        {
                            timer1.Stop();
                            timer1.Dispose();
                            Pages.download.form_main.Dispatcher.Invoke(()=> {
                                Console.WriteLine("刷新数据");
                                Pages.download.custdata.Remove(row);
                                Pages.download.form_main.DownloadGrid.Items.Refresh();
                            });
                        } catch (Exception e) {
                            Console.WriteLine("取消下载异常："+e.Message);
                        }
                        break;
                    }
                    totalDownloadedByte = osize + totalDownloadedByte;
                    downlength = totalDownloadedByte;
                    so.Write(by, 0, osize);
                    Pages.download.form_main.Dispatcher.Invoke(() => {
                        row.provalue = (int)totalDownloadedByte;
                    });
                    // Completion is declared only when the bytes read equal ContentLength; a
                    // stream that ends at another length leaves the loop without the row being
                    // marked done.
                    if (row.provalue == row.provmax) {
                        Console.WriteLine("下载完成");
                        timer1.Stop();
                        timer1.Dispose();
                        Pages.download.form_main.Dispatcher.Invoke(() => {
                            // totalseconds is floored at 1 so a download finishing within the
                            // first tick does not divide by zero.
                            if (totalseconds < 1) {
                                totalseconds = 1;
                            }
                            // Average speed over the whole transfer, for example 10485760 bytes
                            // over 5 ticks gives 2048KB/s.
                            row.speed = (totalDownloadedByte / (1024 * totalseconds)).ToString() + "KB/s";
                            row.status1 = "目录";
                            row.icon1 = "&#xf07b;";
                            Pages.download.form_main.DownloadGrid.Items.Refresh();
                            DateTime datetimes = DateTime.Now;
                            Notice.Show("您有新的下载任务已经完成!\r\n北京时间：" + datetimes.ToLongDateString() + " " + datetimes.ToShortTimeString(), "极流提示", 3, MessageBoxIcon.Success);
                        });
                        break;
                    }
                    osize = st.Read(by, 0, by.Length);
                }
                so.Close();
                st.Close();
            } catch (Exception e) {
                Console.WriteLine("异常："+e.Message);
                // The HTTP status is recognised only from the exception text; 404, 405 and 400
                // each get a dialog, and any other failure is only logged.
                if (e.Message.IndexOf("404") != -1) {
                    MainWindow.form_main.ShowBox("下载失败,对方主机已经离线!", DefaultButton.OK, MessageBoxIcon.Error, MessageBoxButton.OK, "提示");
                }
                if (e.Message.IndexOf("405") != -1) {
                    MainWindow.form_main.ShowBox("下载失败,对方已经删除了这个文件!", DefaultButton.OK, MessageBoxIcon.Error, MessageBoxButton.OK, "提示");
                }
                if (e.Message.IndexOf("400") != -1) {
                    MainWindow.form_main.ShowBox("下载失败,对方程序异常!", DefaultButton.OK, MessageBoxIcon.Error, MessageBoxButton.OK, "提示");
                }
            }
        }

        //保存图片
        public static void ImgSave(string url, string path) {
            // Downloads an image and saves it to path through System.Drawing.
            WebRequest webRequest = WebRequest.Create(url);
            HttpWebResponse httpWebResponse;
            #region 使用try catch捕获异常
            try
            {
                httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
                // Saving happens only on a 200 response; only WebException is caught, so other
                // errors, such as data that is not an image, leave this method.
                if (httpWebResponse.StatusCode.ToString() == "OK")
                {
                    Stream stream = webRequest.GetResponse().GetResponseStream(); // 或者使用：httpWebResponse.GetResponseStream()，亦可
                    System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
                    if (!System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                        image.Save(path); // 这个方法即可保存图片，该方法位于System.Drawing命名空间
                    image.Dispose(); // 释放资源

                }

            }
            catch (WebException ex)
            {
                Console.WriteLine("保存头像失败：" + ex.Message);
            }
            #endregion
        }

        //执行CMD
        public static void ExcuteDosCommand(string cmd, DataReceivedEventHandler output_handler)
        {
            try
            {
                // Runs cmd hidden with its streams redirected; the command is written to its
                // input, which is then closed so cmd exits after running it.
                Process p = new Process
                {
                    StartInfo =
                    {
                        FileName = "cmd",
                        UseShellExecute = false,
                        RedirectStandardInput = true,//接受来自调用程序的输入信息
                        RedirectStandardOutput = true,//由调用程序获取输出信息
                        RedirectStandardError = true,//重定向标准错误输出
                        CreateNoWindow = true,//不显示程序窗口
                        WindowStyle = ProcessWindowStyle.Hidden//隐藏窗
                    }
                };
                // Only standard output is passed to output_handler; standard error is redirected
                // but has no handler.
                p.OutputDataReceived += output_handler;
                p.Start();
                StreamWriter input = p.StandardInput;
                // Asynchronous reading must start after Start and before the command is written,
                // so output lines reach the handler as they are produced.
                p.BeginOutputReadLine();
                if (!string.IsNullOrEmpty(cmd))
                {
                    input.WriteLine(cmd);//不过命令不需要加\r\n
                                         //\r\n 是标准的回车换行符，Win32的系统api函数大部分都以此作为规范。
                }
                input.Close();
                // Blocks the caller until cmd has exited.
                p.WaitForExit();//等待程序执行完退出进程
                p.Close();//关闭进程
            }
            catch (Exception ex)
            {
                Console.WriteLine("执行失败：" + ex.Message);
            }

        }

        //ICMP检查是否可以连接目标主机
        public static long ICMPPing(string host)
        {
            // Sends three pings with a 120 ms timeout and returns the average round trip of the
            // successful ones in milliseconds, using integer division; replies of 10 and 15 ms
            // with one timeout give 25 / 2 = 12.
            long result = 0;
            try
            {
                long roundtripTime = 0;             // 花费的时间
                int timeout = 120;                  // 超时时间
                int pingTimes = 3;                  // ping 的次数

                Ping ping = new Ping();             // Ping类 
                int succCount = 0;                  // 成功次数
                for (int i = 0; i < pingTimes; i++)
                {
                    PingReply reply = ping.Send(host, timeout);
                    if (reply.Status == IPStatus.Success)
                    {
                        roundtripTime = roundtripTime + reply.RoundtripTime;
                        ++succCount;
                    }
                }
                if (succCount == 0)
                {
                    // -1 marks an unreachable host, both when all three pings fail and when Send
                    // throws.
                    return -1;          // 三次测试全超时 返回-1
                }
                result = roundtripTime / succCount;      // 返回平均值
            }
            catch
            {
                return -1;              // 请求异常，返回-1
            }
            return result;              // 返回平均值
        }
        //获取时间戳
        public static string GetTimeStamp() {
            // Seconds since 1970-01-01 counted from DateTime.Now, which is local time, so the
            // value includes the machine's UTC offset.
            return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }
        //获取随机数
        public static string getStr(bool b = false, int n = 5)
        {
            // The alphabet has 62 letters and digits; with b set, 32 punctuation characters are
            // appended, giving 94.
            string allkeys = @"0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

            if (b)
            {
                allkeys = allkeys + "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            }
            StringBuilder result = new StringBuilder();
            Random random = new Random();
            for (int i = 0; i < n; i++)
            {
                // Next's upper bound is exclusive, so each index stays inside allkeys; n of zero
                // or less returns an empty string.
                result.Append(allkeys.Substring(random.Next(0, allkeys.Length), 1));
            }
            return result.ToString();
        }
    }
}
