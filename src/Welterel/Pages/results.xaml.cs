/*
 * Lists file entries from the shared static custdata collection and offers two actions per row,
 * each reading the row's Data.file_item from the clicked button's Tag. Download hands the item to
 * Function.send_downinfo on a new STA thread. Watch accepts only four media extensions up to 50
 * MB. On a pool thread it asks the server to create a download, builds a stream address from the
 * reply, and asks the server to turn that address into a link shown in a share_link dialog. Both
 * replies are DES-decrypted, Base64-decoded and parsed as JSON.
 */
using Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Welterel.Pages
{
    /// <summary>
    /// results.xaml 的交互逻辑
    /// </summary>
    public partial class results : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed page.
        /// </summary>
        public static results form_main;
        public results()
        {
            InitializeComponent();
            form_main = this;
            // The grid binds to the static collection, so every instance of the page shows the
            // same list, and rows added to custdata appear without rebinding.
            datas.DataContext = custdata;
        }

        /// <summary>
        /// Row model: display text plus the file_item the row stands for.
        /// </summary>
        public class Customer
        {
            public string filename { get; set; }
            public string size { get; set; }
            public string update { get; set; }

            public string isshow { get; set; }

            public string isgrade { get; set; }

            public Data.file_item item { get; set; }
        }

        public static ObservableCollection<Customer> custdata = new ObservableCollection<Customer>();

        /// <summary>
        /// Download action; requires Data.User.islogin. Any exception from send_downinfo is caught
        /// on the worker thread, logged, and reported in the status bar.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Data.User.islogin)
            {
                Button obj = (Button)sender;
                Data.file_item infos = (Data.file_item)obj.Tag;
                Thread thread = new Thread(() => {
                    try
                    {
                        Function.send_downinfo(infos);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("下载异常：" + ex.Message);
                        MainWindow.form_main.Status_Text("获取下载源失败", System.Windows.Media.Colors.Red);
                    }
                });
                // Apartment state can only be set before Start; STA is required for any WPF object
                // created on this thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

            }
            else
            {
                MainWindow.form_main.ShowBox("您需要先进行登录!", DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Watch action. Extensions are compared case-sensitively, and any extension outside the
        /// four accepted ones returns without a message.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (Data.User.islogin)
            {
                Button obj = (Button)sender;
                Data.file_item infos = (Data.file_item)obj.Tag;
                if (infos.ext == ".mp4" || infos.ext == ".m4a" || infos.ext == ".flv" || infos.ext == ".mp3")
                {
                    Console.WriteLine(infos.size);
                    // The size text must contain KB or MB after at least one character. For
                    // example, "2048KB" parses to 2048 and becomes 2 MB, while "12.5MB" stays
                    // 12.5; both pass the 50 MB limit. Other units such as GB get the same refusal
                    // message as oversized files.
                    if (infos.size.IndexOf("KB") > 0 || infos.size.IndexOf("MB") > 0)
                    {
                        // float.Parse uses the current culture's number format.
                        float sizeValue = float.Parse(infos.size.Replace("KB", "").Replace("MB", ""));
                        if (infos.size.IndexOf("KB") > 0) sizeValue /= 1024;
                        if (sizeValue <= 50)
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback((object o) => {
                                try
                                {
                                    // An empty or null id ends the work without any status
                                    // message.
                                    if (infos.id != "" && infos.id != null)
                                    {
                                        MainWindow.form_main.Status_Text("请求创建中...", System.Windows.Media.Colors.Orange);
                                        // Both ids are offset by 1024 and the resulting text is
                                        // Base64-encoded twice. For example, id "7" becomes 1031,
                                        // "1031" is encoded, and that encoding is encoded again.
                                        // userid must parse as an int, or the catch below reports
                                        // failure.
                                        int id = int.Parse(infos.id) + 1024;
                                        int u = int.Parse(Data.User.userid) + 1024;
                                        string url = Data.server.host + "index/create_download?qs=" + Tool.Base64Encode(Tool.Base64Encode(id.ToString()))
                                            + "&u=" + Tool.Base64Encode(Tool.Base64Encode(u.ToString()));
                                        Console.WriteLine("url:" + url);
                                        string text = Tool.Get(url);
                                        Console.WriteLine("请求结果：" + text);
                                        // An empty reply from create_download also ends without a
                                        // message.
                                        if (text != "")
                                        {
                                            MainWindow.form_main.Status_Text("正在处理结果...", System.Windows.Media.Colors.Orange);
                                            text = Tool.DesDecrypt(text, Tool.GetKeyMd5Hash(Function.keys));
                                            Console.WriteLine("解密信息："+text);
                                            JObject info = (JObject)JsonConvert.DeserializeObject(Tool.Base64Decode(text));
                                            // An empty JSON object reports failure in the status
                                            // bar; a missing url key ends in the catch below.
                                            if (info.Count > 0)
                                            {
                                                if (info["url"].ToString() == "")
                                                {
                                                    MainWindow.form_main.Status_Text("获取下载源失败", System.Windows.Media.Colors.Red);
                                                    MainWindow.form_main.ShowBox("获取下载源失败!", DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Warning);
                                                    return;
                                                }
                                                // The stream address uses url as a subdomain of
                                                // Data.server.route, on route_port, with md5 as the
                                                // qs query value; a missing md5 leaves qs empty.
                                                url = "http://" + info["url"]?.ToString() + "." + Data.server.route + ":" + Data.server.route_port + "/?qs=" + info["md5"]?.ToString();

                                                Console.WriteLine("请求的地址：" + url);
                                                MainWindow.form_main.Status_Text("处理观看地址中...", System.Windows.Media.Colors.Orange);
                                                // The address is URL-encoded because it travels as a
                                                // query parameter itself, alongside the session
                                                // token saved at login.
                                                text = Tool.Get(Data.server.host+"index/createlink?url="+ WebUtility.UrlEncode(url) + "&token=" + Data.server.token);
                                                if (text != "")
                                                {
                                                    text = Tool.DesDecrypt(text, Tool.GetKeyMd5Hash(Function.keys));
                                                    Console.WriteLine("解密信息：" + text);
                                                    info = (JObject)JsonConvert.DeserializeObject(Tool.Base64Decode(text));
                                                    if (info.Count > 0)
                                                    {
                                                        // As at login, a code other than "0" counts as
                                                        // success; otherwise the server's msg goes to the
                                                        // status bar. An empty object here ends without a
                                                        // message.
                                                        if (info["code"].ToString() != "0")
                                                        {
                                                            MainWindow.form_main.Status_Text("观看地址创建成功", System.Windows.Media.Colors.Green);
                                                            string surl = info["url"].ToString();
                                                        
                                                        
                                                            // The dialog must be created on the UI thread;
                                                            // ShowDialog keeps this pool thread blocked until
                                                            // the user closes it.
                                                            MainWindow.form_main.Dispatcher.Invoke(() => { 
                                                                share_link showbox = new share_link();
                                                                showbox.set_url(surl);
                                                                showbox.Owner = MainWindow.form_main;
                                                                showbox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                                                showbox.sharetext = "观看地址：";
                                                                showbox.Title = "观看地址";
                                                                showbox.ShowDialog();
                                                            });
                                                        }
                                                        else
                                                        {
                                                            MainWindow.form_main.Status_Text(info["msg"].ToString(), System.Windows.Media.Colors.Red);
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    MainWindow.form_main.Status_Text("生成观看地址失败", System.Windows.Media.Colors.Red);
                                                    MainWindow.form_main.ShowBox("抱歉,生成观看地址失败!", DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Info);
                                                }
                                            }
                                            else
                                            {
                                                MainWindow.form_main.Status_Text("处理失败", System.Windows.Media.Colors.Red);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any parse, decrypt or lookup exception in the worker ends
                                    // here with a generic failure status.
                                    Console.WriteLine("观看处理异常：" + ex.Message);
                                    MainWindow.form_main.Status_Text("处理失败", System.Windows.Media.Colors.Red);
                                }
                            }));
                        }
                        else
                        {
                            // Reached when the size, converted to MB, exceeds 50.
                            MainWindow.form_main.ShowBox("目前只支持播放50M内的视频", DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MainWindow.form_main.ShowBox("目前只支持播放50M内的视频", DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Warning);
                    }
                }
            }
            else
            {
                MainWindow.form_main.ShowBox("您需要先进行登录!", DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Warning);
            }
        }
    }
}
