/*
 * Drives a form that registers a remote file for offline upload. Clicking the button checks that
 * the URL, file name and size fields are filled in and that the size is a positive integer with a
 * lowercase kb/mb/gb suffix. It then checks that the URL is reachable and passes the form values
 * to the Qiniu uploader, but only when that is the configured cloud. Messages and status updates
 * go through MainWindow.form_main. Leaving the URL box fills in the file name from the URL.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Welterel.Common;
using Welterel.Data;
using Lib;
using Panuon.UI.Silver;

namespace Welterel.Pages
{
    public partial class offUpload : Window
    {
        public offUpload()
        {
            InitializeComponent();
            // Each new window overwrites this static reference, so it always points to the most
            // recently created instance.
            offUpload.form_main = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.url.Text == "")
            {
                MainWindow.form_main.ShowBox("文件下载地址不可为空", DefaultButton.None, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
                return;
            }
            if (this.filename.Text == "")
            {
                MainWindow.form_main.ShowBox("文件名不可为空", DefaultButton.None, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
                return;
            }
            if (this.size.Text == "")
            {
                MainWindow.form_main.ShowBox("文件大小不可为空", DefaultButton.None, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
                return;
            }
            // The suffix check is case-sensitive and uses Contains, so "160mb" passes but "160MB"
            // is rejected.
            if (!this.size.Text.Contains("kb") && !this.size.Text.Contains("mb") && !this.size.Text.Contains("gb"))
            {
                MainWindow.form_main.ShowBox("文件大小的后缀必须是小写的kb/mb/gb,大小值用整数表示,例如:160mb", DefaultButton.None, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
                return;
            }
            // Removing every suffix leaves only the number, so "160mb" becomes "160". Text like
            // "1.5" or "16x0" makes int.Parse throw, and the catch below shows the same message.
            string sizeValue = this.size.Text.Replace("kb", "").Replace("mb", "").Replace("gb", "");
            try
            {
                if (int.Parse(sizeValue) <= 0)
                {
                    MainWindow.form_main.ShowBox("文件大小的后缀必须是小写的kb/mb/gb,大小值用整数表示,例如:160mb", DefaultButton.None, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
                    return;
                }
            }
            catch (Exception ex)
            {
                MainWindow.form_main.ShowBox("文件大小的后缀必须是小写的kb/mb/gb,大小值用整数表示,例如:160mb", DefaultButton.None, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
                Console.WriteLine(ex.Message);
                return;
            }
            MainWindow.form_main.Status_Text("正在检测资源中...", Colors.Orange);
            if (Lib.Tool.HttpFileExist(this.url.Text))
            {
                MainWindow.form_main.Status_Text("资源状态正常", Colors.Green);
                // The size is passed with its suffix still attached, and any other cloud name
                // stops here with a warning.
                if (server.cloud_name == "七牛云")
                {
                    Lib.Cloud.UploadsQiniu(this.url.Text, this.filename.Text, this.size.Text);
                    return;
                }
                MainWindow.form_main.ShowBox("目前离线上传只支持七牛云", DefaultButton.None, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
                return;
            }
            else
            {
                MainWindow.form_main.Status_Text("网络资源不可用", Colors.Orange);
            }
        }

        private void save_path_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void url_LostFocus(object sender, RoutedEventArgs e)
        {
            string urlText = this.url.Text;
            if (!urlText.IsNullOrEmpty())
            {
                string fileName = urlText.Substring(urlText.LastIndexOf('/') + 1);
                if (!fileName.IsNullOrEmpty())
                {
                    this.filename.Text = fileName;
                }
            }
        }

        /// <summary>
        /// This static field is set in the constructor, so it stays null until the first window is
        /// created.
        /// </summary>
        public static offUpload form_main;
    }
}
