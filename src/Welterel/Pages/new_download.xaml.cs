/*
 * Collects a download URL, a file name and a folder, checks them in turn, then adds a row to the
 * shared download list and starts the transfer on a thread-pool thread before closing. When the
 * URL box loses focus, the file name is filled from the URL, and focusing the path box opens a
 * folder picker. custdata and last_id are static members of download, brought in by the using
 * static import, and the id taken from last_id ties the list row to the DownloadFile call.
 */
using Welterel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using static Welterel.Pages.download;

namespace Welterel.Pages
{
    /// <summary>
    /// new_download.xaml 的交互逻辑
    /// </summary>
    public partial class new_download : Window
    {
        /// <summary>
        /// Set by the constructor to the newest instance; Button_Click uses it for the dispatcher
        /// and as the owner of the overwrite prompt.
        /// </summary>
        public static new_download form_main;



        public new_download()
        {
            InitializeComponent();
            form_main = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string urls = url.Text;
            string filenames = filename.Text;
            string save_paths = save_path.Text;


            if (Extension.IsNullOrEmpty(urls))
            {
                MainWindow.form_main.ShowBox("下载地址不可为空", Panuon.UI.Silver.DefaultButton.Button1, Panuon.UI.Silver.MessageBoxIcon.Warning);
                return;
            }

            // The reachability probe runs before the name and path checks, so an unreachable URL
            // is reported even while those fields are still empty.
            if (!Lib.Tool.HttpFileExist(urls))
            {
                MainWindow.form_main.ShowBox("目标网络资源不可用!", Panuon.UI.Silver.DefaultButton.Button1, Panuon.UI.Silver.MessageBoxIcon.Warning);
                return;
            }


            if (Extension.IsNullOrEmpty(filenames))
            {
                MainWindow.form_main.ShowBox("请填写保存的文件名称", Panuon.UI.Silver.DefaultButton.Button1, Panuon.UI.Silver.MessageBoxIcon.Warning);
                return;
            }

            if (Extension.IsNullOrEmpty(save_paths))
            {
                MainWindow.form_main.ShowBox("请选择您需要保存的路径", Panuon.UI.Silver.DefaultButton.Button1, Panuon.UI.Silver.MessageBoxIcon.Warning);
                return;
            }

            form_main.Dispatcher.Invoke(() =>
            {

               // Joined with a backslash, so folder C:\dl and name a.zip give C:\dl\a.zip.
               string download_path = save_paths + "\\" + filenames;

            if (File.Exists(download_path))
            {
                    bool overwrite = MessageBoxX.Show("该目录下已有同名文件,继续下载将会覆盖,是否继续?", "提示", form_main, System.Windows.MessageBoxButton.YesNo, new Panuon.UI.Silver.Core.MessageBoxXConfigurations
                    {
                     MessageBoxIcon= Panuon.UI.Silver.MessageBoxIcon.Question,
                     DefaultButton= Panuon.UI.Silver.DefaultButton.Button2
                    }) ==  System.Windows.MessageBoxResult.Yes;
                    if (!overwrite) return;
                File.Delete(download_path);
            }

            Data.file_item file_Item = new Data.file_item();


            file_Item.fullpath = download_path;
            file_Item.filename = filenames;


                // Pre-increment makes each new id one above the last one issued, and the local
                // copy is what the worker lambda captures, so it keeps this exact id.
                int id = ++last_id;
                custdata.Add(new Customer() { filename=filenames,speed="0KB/S",provalue=0,provmax=100,status1="取消",is_run=true,icon1="&#xf057;",FileItem= file_Item, Id = id });

                ThreadPool.QueueUserWorkItem(new WaitCallback(o => { 
                
                Lib.Function.DownloadFile(id, urls, download_path);


                }));
                Close();

            });
        }

        private void save_path_GotFocus(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "请选择文件路径";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                save_path.Text = dialog.SelectedPath;
            }
        }

        private void url_LostFocus(object sender, RoutedEventArgs e)
        {
            string url = this.url.Text;

            if (!Extension.IsNullOrEmpty(url))
            {
                string  filename = url.Substring(url.LastIndexOf('/')+1);

                if (!Extension.IsNullOrEmpty(filename))
                {
                    this.filename.Text = filename;
                }
            }
        }
    }
}
