/*
 * Login page that prefills saved credentials, signs in on a worker thread, and on success fills
 * the shared Data.User, Data.server and Data.CloudInfo state before switching to the info view.
 * The constructor looks up a saved user through model and records in already_user whether one
 * existed, which later decides whether saving updates or adds a record. The server reply is
 * DES-decrypted with a key hashed from Lib.Function.keys, Base64-decoded and parsed as JSON. Its
 * setting array fills CloudInfo, and cloudname then picks which provider's values go into the
 * generic CLOUD_* fields.
 */
using Aliyun.OSS;
using Welterel;
using Welterel.Common;
using Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;

namespace Welterel.Pages
{
    /// <summary>
    /// login.xaml 的交互逻辑
    /// </summary>
    public partial class login : UserControl
    {
        /// <summary>
        /// Points at the most recently constructed login page; the sign-in worker uses it to reach
        /// this page's Dispatcher.
        /// </summary>
        public static login form_main;
        /// <summary>
        /// True when the constructor found a saved username; the sign-in step then updates that
        /// stored record instead of adding one, and blanks its password when saving is unticked.
        /// </summary>
        public bool already_user = false;
        public login()
        {
            InitializeComponent();
            form_main = this;
            

            // find_user may return null or a dictionary without a username; both leave the boxes
            // empty and already_user false. The password box is filled only when the dictionary
            // also has a password key.
            Dictionary<string, string> info = model.find_user();

            if (info != null)
            {
                
                if (info.ContainsKey("username"))
                {
                    this.already_user = true;
                    this.usernames.Text = info["username"];

                    if (info.ContainsKey("password"))
                    {
                        this.passwords.Password = info["password"];
                    }



                }
            }

        }



        /// <summary>
        /// Switches the main view to the registration page.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Welterel.Common.Function.loadview("reg");
        }

        /// <summary>
        /// Fills both credential boxes through the Dispatcher, so it can be called from a non-UI
        /// thread; Invoke blocks the caller until the UI thread has applied the values.
        /// </summary>
        public void set_infos(string username, string password)
        {
            this.Dispatcher.Invoke(() => {
                this.usernames.Text = username;
                this.passwords.Password = password;
            });

        }

        /// <summary>
        /// Checks on the UI thread that both fields are non-empty, then does the network login on a
        /// thread-pool thread so the window stays responsive while the pending box is shown.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string username = this.usernames.Text;
            string password = this.passwords.Password;
            if (username != "" && password != "")
            {
                // username and password were read before queueing because the TextBox and
                // PasswordBox belong to the UI thread and cannot be read from this pool thread.
                ThreadPool.QueueUserWorkItem(new WaitCallback((object o) => {
                    MainWindow.form_main.Dispatcher.Invoke(() => {
                        // The pending box is stored on MainWindow so this worker can close it
                        // after the request returns.
                        MainWindow.pending = Panuon.UI.Silver.PendingBox.Show("正在登陆中...", "请耐心等待", false, MainWindow.form_main);
                    });
                    Dictionary<string, string> querys = new Dictionary<string, string>();
                    querys.Add("username", username);
                    querys.Add("password", password);
                    // Posts both values as form fields to the server's user/login route; an empty
                    // string back is treated below as no reply.
                    string result = Tool.Post(Data.server.host + "user/login", querys);
                    
                    MainWindow.form_main.Dispatcher.Invoke(() => {
                        // Closed as soon as the request returns and before the result is
                        // inspected, so it is closed on every outcome.
                        MainWindow.pending.Close();
                    });
                    if (result != "")
                    {
                        // Decoding runs in three steps: DES decryption with a key derived from the
                        // MD5 hash of Lib.Function.keys, Base64 decoding, then JSON parsing.
                        result = Tool.DesDecrypt(result, Tool.GetKeyMd5Hash(Lib.Function.keys));
                        JObject info = null;
                        // Only the JSON step is guarded: a reply that does not parse leaves info
                        // null and is reported the same way as an empty reply.
                        try
                        {
                            info = (JObject)JsonConvert.DeserializeObject(Tool.Base64Decode(result));
                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine("登录结果解析失败：" + ex.Message);
                        }
                        if (info == null)
                        {
                            MainWindow.form_main.ShowBox("服务器暂无反馈", Panuon.UI.Silver.DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Error);
                            return;
                        }



                        // A code other than "0" is taken as a successful login; the reply must
                        // then carry name, id, phone, sub, qq, viptime, type, token and setting.
                        if (info["code"].ToString() != "0")
                        {
                            Data.User.islogin = true;
                            Data.User.username = info["name"].ToString();
                            Data.User.userid = info["id"].ToString();
                            Data.User.phone = info["phone"].ToString();
                            Data.server.sub = info["sub"].ToString();
                            Data.User.qq = info["qq"].ToString();
                            Data.User.viptime = info["viptime"].ToString();
                            // Only type "1" marks a VIP; any other value clears the flag, so a
                            // previous session's VIP state does not carry over.
                            if (info["type"].ToString() == "1")
                            {
                                Data.User.isvip = true;
                            }
                            else
                            {
                                Data.User.isvip = false;
                            }
                            MainWindow.form_main.set_username("");
                            // The same token is kept in memory for later requests, such as the
                            // results page's createlink call.
                            Data.server.token = info["token"].ToString();

                            //保存本地登陆状态
                            File.WriteAllText("Token", info["token"].ToString());
                            
                            // A new thread running Clients.go_online is started on each successful
                            // login; it is not marked as background.
                            Thread online_thread = new Thread(new Lib.Clients().go_online);
                            online_thread.Start();  //开始线程
                            //云盘
                            JArray setting = (JArray)info["setting"];
                            // Each setting is an object with key and value; the key is compared
                            // against every known name, unknown keys are ignored, and a key
                            // repeated later in the array overwrites the earlier value. Example:
                            // entries cloudname = FTP and f_url = X set cloud_name to FTP and
                            // f_url to X.
                            foreach (JToken set in setting)
                            {
                                
                                if (set["key"].ToString() == "qiniu_ak")
                                {
                                    Data.CloudInfo.qiniu_ak = set["value"].ToString();
                                }


                                if (set["key"].ToString() == "qiniu_sk")
                                {
                                    Data.CloudInfo.qiniu_sk = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "qiniu_bucket")
                                {
                                    Data.CloudInfo.qiniu_bucket = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "qiniu_link")
                                {
                                    Data.CloudInfo.qiniu_link = set["value"].ToString();
                                }

                                if (set["key"].ToString() == "aliyun_ak")
                                {
                                    Data.CloudInfo.aliyun_ak = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "aliyun_sk")
                                {
                                    Data.CloudInfo.aliyun_sk = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "aliyun_bucket")
                                {
                                    Data.CloudInfo.aliyun_bucket = set["value"].ToString();
                                }

                                // aliyun_EndPoint has no CLOUD_* counterpart in the switch below
                                // and is kept only in CloudInfo.
                                if (set["key"].ToString() == "aliyun_EndPoint")
                                {
                                    Data.CloudInfo.aliyun_EndPoint = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "aliyun_link")
                                {
                                    Data.CloudInfo.aliyun_link = set["value"].ToString();
                                }

                                if (set["key"].ToString() == "ten_region")
                                {
                                    Data.CloudInfo.ten_region = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "ten_appid")
                                {
                                    Data.CloudInfo.ten_appid = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "ten_ak")
                                {
                                    Data.CloudInfo.ten_ak = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "ten_sk")
                                {
                                    Data.CloudInfo.ten_sk = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "ten_bucket")
                                {
                                    Data.CloudInfo.ten_bucket = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "ten_link")
                                {
                                    Data.CloudInfo.ten_link = set["value"].ToString();
                                }

                                // The f_ keys hold the FTP host, user, password, path, URL and the
                                // f_isport flag, all kept as text; of these only f_url is copied
                                // into the CLOUD_* fields below.
                                if (set["key"].ToString() == "f_host")
                                {
                                    Data.CloudInfo.f_host = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "f_user")
                                {
                                    Data.CloudInfo.f_user = set["value"].ToString();
                                }
                                if (set["key"].ToString() == "f_password")
                                {
                                    Data.CloudInfo.f_password = set["value"].ToString() ;
                                }
                                if (set["key"].ToString() == "f_path")
                                {
                                    Data.CloudInfo.f_path = set["value"].ToString() ;
                                }
                                if (set["key"].ToString() == "f_url")
                                {
                                    Data.CloudInfo.f_url = set["value"].ToString();
                                }

                                if (set["key"].ToString() == "f_isport")
                                {
                                    Data.CloudInfo.f_isport = set["value"].ToString();
                                }


                                // cloudname chooses which provider's values the switch below
                                // copies into the generic CLOUD_* fields.
                                if (set["key"].ToString() == "cloudname")
                                {
                                    Data.server.cloud_name = set["value"].ToString();
                                }
                            }




                            // Names are compared as exact strings. If the setting array has no
                            // cloudname, the previous Data.server.cloud_name is used; a name
                            // matching no case leaves all CLOUD_* fields as they were. For FTP
                            // only CLOUD_LINK changes, so the key and bucket fields keep their
                            // previous contents.
                            switch (Data.server.cloud_name)
                            {
                            case "七牛云":
                                    Data.server.CLOUD_ACCESS_KEY = Data.CloudInfo.qiniu_ak;
                                    Data.server.CLOUD_SECRET_KEY = Data.CloudInfo.qiniu_sk;
                                    Data.server.CLOUD_Bucket = Data.CloudInfo.qiniu_bucket;
                                    Data.server.CLOUD_LINK = Data.CloudInfo.qiniu_link;
                                    break;
                            case "阿里云":
                                    Data.server.CLOUD_ACCESS_KEY = Data.CloudInfo.aliyun_ak;
                                    Data.server.CLOUD_SECRET_KEY = Data.CloudInfo.aliyun_sk;
                                    Data.server.CLOUD_Bucket = Data.CloudInfo.aliyun_bucket;
                                    Data.server.CLOUD_LINK = Data.CloudInfo.aliyun_link;
                                    break;
                            case "腾讯云":
                                    Data.server.CLOUD_ACCESS_KEY = Data.CloudInfo.ten_ak;
                                    Data.server.CLOUD_SECRET_KEY = Data.CloudInfo.ten_sk;
                                    Data.server.CLOUD_Bucket = Data.CloudInfo.ten_bucket;
                                    Data.server.CLOUD_LINK = Data.CloudInfo.ten_link;
                                    break;

                            case "FTP":
                                    Data.server.CLOUD_LINK = Data.CloudInfo.f_url;
                                    break;

                            }

                        
                            
                            

                            // MainWindow.is_check makes the heartbeat thread start once per
                            // process even across repeated logins; being a background thread, it
                            // does not keep the application alive on exit.
                            if (!MainWindow.is_check)
                            {
                                Thread check_thread = new Thread(new ThreadStart(Lib.Function.check_heart));
                                check_thread.IsBackground = true;
                                check_thread.Start();
                                MainWindow.is_check = true;
                            }


                            // The checkbox and password box belong to the UI thread, so this step
                            // runs through Dispatcher.Invoke and blocks the worker until it
                            // finishes. already_user reflects the startup lookup rather than the
                            // typed name, so an update is chosen whenever a user was found at
                            // construction.
                            form_main.Dispatcher.Invoke(() => {
                                if (this.save_password.IsChecked == true)
                                {
                                    if (this.already_user)
                                    {
                                        model.update_user_password(username, password);
                                    }
                                    else
                                    {
                                        model.add_user(username, password);
                                    }
                                }
                                else
                                {
                                    // With saving unticked, an existing record keeps its name but
                                    // its password is overwritten with an empty string, and the
                                    // box is cleared.
                                    if (this.already_user)
                                    {
                                        model.update_user_password(username, "");
                                    }
                                    this.passwords.Password = "";
                                }
                            });


                            // The success message is shown before the view switches to the info
                            // page.
                            MainWindow.form_main.ShowBox("登录成功", Panuon.UI.Silver.DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Success);
                            Welterel.Common.Function.loadview("info");
                        }
                        else
                        {
                            // On a refused login the server's msg text is shown as a warning, and
                            // the shared user state is left untouched.
                            MainWindow.form_main.ShowBox(info["msg"].ToString(), Panuon.UI.Silver.DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        // Reached when Post returned an empty string.
                        MainWindow.form_main.ShowBox("服务器暂无反馈", Panuon.UI.Silver.DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Error);
                    }
                }));
            }
            else
            {
                // On a validation failure only a warning is shown and no worker is started.
                MainWindow.form_main.ShowBox("用户名或密码不得为空", Panuon.UI.Silver.DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Opens the login_qq dialog modally, centred on the main window; this handler blocks until
        /// the dialog closes.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new login_qq(false) {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = MainWindow.form_main
            }.ShowDialog();
        }

        /// <summary>
        /// Only shows a notice; no login is performed.
        /// </summary>
        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            MainWindow.form_main.ShowBox("快捷登录功能正在努力集成中...", Panuon.UI.Silver.DefaultButton.Yes1, Panuon.UI.Silver.MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Switches the main view to the forgot-password page.
        /// </summary>
        private void Label_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            Welterel.Common.Function.loadview("forgetpwd");
        }

        
    }

    
}
