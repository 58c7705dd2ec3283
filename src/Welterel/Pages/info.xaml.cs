/*
 * Shows the signed-in user's profile: name, bound number, phone, membership tier and avatar, with
 * actions to log out, change the password and open membership. The avatar is cached as head.png in
 * the application base directory. When that file is missing, a thread-pool worker asks a remote
 * face service, cuts an image address out of the reply, saves it, and gives it to both the main
 * window and this page. set_headimage loads that file into a frozen bitmap and assigns it on the
 * UI thread. Logout and password change send their requests to Data.server.host on worker threads
 * and reach the UI again through dispatchers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;
using Panuon.UI.Silver.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welterel.Pages
{
    /// <summary>
    /// info.xaml 的交互逻辑
    /// </summary>
    public partial class ProfilePage : UserControl
    {
        /// <summary>
        /// Assigned at the end of the constructor, after setinfo has run, so during setinfo it
        /// still refers to any earlier instance.
        /// </summary>
        public static ProfilePage form_main;
        public ProfilePage()
        {
            InitializeComponent();
            // Fields are filled only for a logged-in user; otherwise the controls keep their XAML
            // defaults.
            if (Data.User.islogin)
            {
                setinfo();
            }
            versions.Text = "v" + MainWindow.version;
            form_main = this;
        }
        /// <summary>
        /// Repeats setinfo's avatar logic without touching the text fields, so it can be called on
        /// its own to refresh the picture.
        /// </summary>
        public void update_qq()
        {
            string head_string = AppDomain.CurrentDomain.BaseDirectory + "head.png";
            if (File.Exists(head_string))
            {
                MainWindow.form_main.set_headimage(head_string);
                set_headimage(head_string);
            }
            else
            {
                // The lookup and download run off the UI thread; set_headimage dispatches the
                // final assignment back.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    string result = Lib.Tool.Get("https://ssl.ptlogin2.qq.com/getface?appid=APP_ID&imgtype=3&encrytype=0&devtype=0&keytpye=0&uin=" + Data.User.qq);
                    Console.WriteLine(result);
                    if (!Extension.IsNullOrEmpty(result))
                    {
                        // The reply is split on the `":"` sequence, and the trailing `"})` is
                        // removed from the second piece to leave the address passed to ImgSave.
                        // For example, `f({"1":"abc"})` gives `abc"})` and then `abc`. If the
                        // reply holds more than one such separator, only the text up to the next
                        // one is taken.
                        string[] parts = Regex.Split(result, "\":\"");
                        if (parts.Length > 1 && !Extension.IsNullOrEmpty(parts[1]))
                        {
                            head_string = parts[1].Replace("\"})", "");
                            Console.WriteLine(head_string);
                            if (head_string != "")
                            {
                                // The file is checked again because another worker may have saved
                                // it since the first check; in that case it is shown without
                                // downloading it again.
                                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "head.png"))
                                {
                                    MainWindow.form_main.set_headimage(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                    set_headimage(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                }
                                else
                                {
                                    Lib.Function.ImgSave(head_string, AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                    MainWindow.form_main.set_headimage(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                    set_headimage(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                }
                            }
                            else
                            {
                                Console.WriteLine("捕获头像为空");
                            }
                        }
                    }
                });
            }

        }
        /// <summary>
        /// Copies Data.User into the labels and fetches the avatar only when a number is bound.
        /// </summary>
        private void setinfo()
        {
            string head_string = "";
            this.usernames.Text = Data.User.username;
            Console.WriteLine("QQ号：" + Data.User.qq);
            if (!Extension.IsNullOrEmpty(Data.User.qq))
            {
                this.bind_qq.Text = Data.User.qq;
                head_string = AppDomain.CurrentDomain.BaseDirectory + "head.png";
                if (File.Exists(head_string))
                {
                    MainWindow.form_main.set_headimage(head_string);
                    set_headimage(head_string);
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        string result = Lib.Tool.Get("https://ssl.ptlogin2.qq.com/getface?appid=APP_ID&imgtype=3&encrytype=0&devtype=0&keytpye=0&uin=" + Data.User.qq);
                        Console.WriteLine(result);
                        if (!Extension.IsNullOrEmpty(result))
                        {
                            string[] parts = Regex.Split(result, "\":\"");
                            if (parts.Length > 1 && !Extension.IsNullOrEmpty(parts[1]))
                            {
                                head_string = parts[1].Replace("\"})", "");
                                Console.WriteLine(head_string);
                                if (head_string != "")
                                {
                                    if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "head.png"))
                                    {
                                        MainWindow.form_main.set_headimage(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                        set_headimage(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                    }
                                    else
                                    {
                                        Lib.Function.ImgSave(head_string, AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                        MainWindow.form_main.set_headimage(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                        set_headimage(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("捕获头像为空");
                                }
                            }
                        }
                    });
                }
            }
            // Only the empty string counts as unbound; any other value, null included, is assigned
            // to Text as it is.
            if (Data.User.phone == "")
            {
                this.phones.Text = "未绑定";
            }
            else
            {
                this.phones.Text = Data.User.phone;
            }
            Console.WriteLine("当前会员：" + Data.User.isvip.ToString());
            // Members get the gold label, the expiry text and the is_vip badge; everyone else gets
            // a silver label, 未开通 and a hidden badge.
            if (Data.User.isvip)
            {
                this.types.Text = "黄金会员";
                this.types.Foreground = Color.FromRgb(251, 187, 2).ToBrush();
                this.over_times.Text = Data.User.viptime;
                this.is_vip.Visibility = Visibility.Visible;
            }
            else
            {
                this.types.Text = "普通会员";
                this.types.Foreground = Colors.Silver.ToBrush();
                this.over_times.Text = "未开通";
                this.is_vip.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Handler-shaped method that writes the sending BitmapImage to "head.png". The relative
        /// name resolves against the working directory, not the base directory used elsewhere.
        /// </summary>
        public void saveImage(object sender, EventArgs e)
        {
            Lib.Tool.SaveBitmapImageIntoFile((BitmapImage)sender,"head.png");
        }
        /// <summary>
        /// Asks for confirmation first; everything after a Yes answer runs either on a worker
        /// thread or right after it is queued.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult res = MessageBoxX.Show("您确定需要退出当前用户吗?", "提示", MainWindow.form_main, MessageBoxButton.YesNo, new MessageBoxXConfigurations
            {
                MessageBoxIcon = MessageBoxIcon.Info,
                DefaultButton = DefaultButton.YesOK
            });
            if (res == MessageBoxResult.Yes)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // "Token" is a path relative to the working directory; its contents are read
                    // and sent to user/loginout before the file is deleted.
                    if (File.Exists("Token"))
                    {
                        string token = File.ReadAllText("Token");
                        Lib.Tool.Get(Data.server.host + "user/loginout?token=" + token);
                        File.Delete("Token");
                    }
                    MainWindow.form_main.Status_Text("尚未登录", Colors.Silver);
                    MainWindow.form_main.set_username("未登录");
                    // The share page is touched only when it has been shown; its grid is hidden,
                    // its placeholder image shown and its static rows cleared on its own
                    // dispatcher.
                    if (MainWindow.show_share)
                    {
                        share.form_main.Dispatcher.Invoke(() => {
                            share.form_main.DG1.Visibility = Visibility.Hidden;
                            share.form_main.null_image.Visibility = Visibility.Visible;
                            share.custdata.Clear();
                            });
                    }
                    // Clears the session fields in Data.User and Data.server and every cloud
                    // setting in Data.CloudInfo, so no values from the previous account stay in
                    // memory.
                    Data.User.islogin = false;
                    Data.User.userid = "";
                    Data.User.username = "";
                    Data.User.isvip = false;
                    Data.server.token = "";
                    Data.User.qq = "";
                    Data.CloudInfo.qiniu_ak = "";
                    Data.CloudInfo.qiniu_sk = "";
                    Data.CloudInfo.qiniu_bucket = "";
                    Data.CloudInfo.qiniu_link = "";
                    Data.CloudInfo.aliyun_ak = "";
                    Data.CloudInfo.aliyun_sk = "";
                    Data.CloudInfo.aliyun_bucket = "";
                    Data.CloudInfo.aliyun_EndPoint = "";
                    Data.CloudInfo.aliyun_link = "";
                    Data.CloudInfo.ten_ak = "";
                    Data.CloudInfo.ten_sk = "";
                    Data.CloudInfo.ten_appid = "";
                    Data.CloudInfo.ten_bucket = "";
                    Data.CloudInfo.ten_region = "";
                    Data.CloudInfo.ten_link = "";
                    Data.server.CLOUD_ACCESS_KEY = "";
                    Data.server.CLOUD_Bucket = "";
                    Data.server.CLOUD_LINK = "";
                    Data.server.cloud_name = "";
                    Data.server.CLOUD_SECRET_KEY = "";
                    Data.server.sub = "";
                    // Resets the main window's avatar to the packaged default, then copies that
                    // ImageSource into this page on the UI thread.
                    MainWindow.form_main.set_headimage("pack://application:,,,/images/head.png");
                    MainWindow.form_main.Dispatcher.Invoke(() =>
                    {
                        head.ImageSource = MainWindow.form_main.heads.ImageSource;
                    });
                });
                // These steps run on the UI thread right after the worker is queued, so they can
                // finish before the worker does. They switch to the login view, delete the cached
                // avatar so the next account fetches its own, and drop the "info" entry from
                // Data.Data.window.
                Welterel.Common.Function.loadview("login");
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "head.png"))
                {
                    File.Delete(AppDomain.CurrentDomain.BaseDirectory + "head.png");
                }
                Data.Data.window.Remove("info");
            }
        }

        /// <summary>
        /// FileMode.Open throws if the file is missing. BitmapCacheOption.OnLoad reads the whole
        /// image during EndInit, so the stream can be closed afterwards. Freeze makes the bitmap
        /// usable from the worker threads that call this method before it is handed to the
        /// dispatcher.
        /// </summary>
        public void set_headimage(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open))
            {
                BitmapImage result = new BitmapImage();
                result.BeginInit();
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
                result.Freeze();
                this.Dispatcher.Invoke(() =>
                {
                    this.head.ImageSource = result;
                });
                stream.Close();
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Passes the address string to the shell to open.
            Process.Start("www.transfer-site.example");
        }

        /// <summary>
        /// Checks the inputs in order (old password empty, new password empty, then new and confirm
        /// differ); each failure shows a box and stops before any request is sent.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            string old = this.old.Password;
            string new_password = this.NewPassword.Password;
            string confirm_password = this.ConfirmPassword.Password;
            if (old == "")
            {
                MainWindow.form_main.Dispatcher.Invoke(() =>
                {
                    MessageBoxX.Show("原密码不可为空", "提示", MainWindow.form_main, MessageBoxButton.OK, new MessageBoxXConfigurations
                    {
                        MessageBoxIcon = MessageBoxIcon.Error,
                        DefaultButton = DefaultButton.YesOK
                    });
                });
                return;
            }
            if (new_password == "")
            {
                MainWindow.form_main.Dispatcher.Invoke(() =>
                {
                    MessageBoxX.Show("新密码不可为空", "提示", MainWindow.form_main, MessageBoxButton.OK, new MessageBoxXConfigurations
                    {
                        MessageBoxIcon = MessageBoxIcon.Error,
                        DefaultButton = DefaultButton.YesOK
                    });
                });
                return;
            }
            if (new_password != confirm_password)
            {
                MainWindow.form_main.Dispatcher.Invoke(() =>
                {
                    MessageBoxX.Show("两次输入新密码不一致!", "提示", MainWindow.form_main, MessageBoxButton.OK, new MessageBoxXConfigurations
                    {
                        MessageBoxIcon = MessageBoxIcon.Error,
                        DefaultButton = DefaultButton.YesOK
                    });
                });
                return;
            }
            // The form is built on the UI thread before queuing, so the worker never reads the
            // password boxes.
            Dictionary<string, string> values = new Dictionary<string, string> {
                { "token", Data.server.token},
                { "old",old},
                { "new",new_password}
            };
            ThreadPool.QueueUserWorkItem(o =>
            {
                // An empty reply shows nothing. Otherwise the reply is DES-decrypted with the MD5
                // hash of Function.keys, Base64-decoded and parsed as JSON; if any step leaves
                // json null, the "no feedback" box is shown.
                string result = Lib.Tool.Post(Data.server.host + "user/updatepassword", values);
                if (result != "")
                {
                    result = Lib.Tool.DesDecrypt(result, Lib.Tool.GetKeyMd5Hash(Lib.Function.keys));
                    JObject json = null;
                    try
                    {
                        json = (JObject)JsonConvert.DeserializeObject(Lib.Tool.Base64Decode(result));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("修改密码结果解析失败：" + ex.Message);
                    }
                    if (json == null)
                    {
                        MainWindow.form_main.ShowBox("服务器暂无反馈", DefaultButton.YesOK, MessageBoxIcon.Error);
                        return;
                    }
                    if (json["code"].ToString() != "0")
                    {
                        MainWindow.form_main.Dispatcher.Invoke(() =>
                        {
                            MessageBoxX.Show("修改密码成功", "修改成功", MainWindow.form_main, MessageBoxButton.OK, new MessageBoxXConfigurations
                            {
                                MessageBoxIcon = MessageBoxIcon.Success,
                                DefaultButton = DefaultButton.YesOK
                            });
                        });
                    }
                    else
                    {
                        MainWindow.form_main.ShowBox(json["msg"].ToString(), DefaultButton.YesOK, MessageBoxIcon.Info);
                    }
                }
            });
        }

        /// <summary>
        /// Acts only while the label reads 未绑定; the login_qq dialog is modal and centred on the
        /// main window.
        /// </summary>
        private void bind_qq_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock text = (TextBlock)sender;
            if (text.Text == "未绑定")
            {
                login_qq window = new login_qq(true);
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = MainWindow.form_main;
                window.ShowDialog();
            }
        }

        /// <summary>
        /// The label set by setinfo decides the action: 普通会员 opens the openvip view, and any other
        /// text is shown back in a success box.
        /// </summary>
        private void types_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock text = (TextBlock)sender;
            if (text.Text == "普通会员")
            {
                Welterel.Common.Function.loadview("openvip");
            }
            else
            {
                MainWindow.form_main.ShowBox("您已经是至尊无上的" + text.Text, DefaultButton.None, MessageBoxIcon.Success);
            }
        }
    }
}
