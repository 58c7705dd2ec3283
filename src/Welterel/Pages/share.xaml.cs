using Lib;
using Newtonsoft.Json;
using Panuon.UI.Silver;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Welterel.Pages
{
    /// <summary>
    /// share.xaml 的交互逻辑
    /// </summary>
    public partial class share : UserControl
    {
        public static share form_main;

        public static ObservableCollection<Customer> custdata = new ObservableCollection<Customer>();
        public share()
        {
            InitializeComponent();
            form_main = this;
            DG1.DataContext = custdata;
            MainWindow.show_share = true;
        }

        public class Customer
        {
            public string filename { get; set; }
            public string size { get; set; }
            public string update { get; set; }
            public Data.share_file info { get; set; }
        }

        //添加文件
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!Data.User.islogin)
            {
                MainWindow.form_main.ShowBox("您需要先进行登录!", DefaultButton.Yes1, MessageBoxIcon.Warning);
                return;
            }
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                add_files(dialog.FileNames);
            }
        }

        //添加文件夹
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (!Data.User.islogin)
            {
                MainWindow.form_main.ShowBox("您需要先进行登录!", DefaultButton.Yes1, MessageBoxIcon.Warning);
                return;
            }
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "请选择需要分享的文件夹";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DirectoryList.FileList.Clear();
                DirectoryList.GetDirectory(dialog.SelectedPath);
                add_files((string[])DirectoryList.FileList.ToArray(typeof(string)));
            }
        }

        private void add_files(string[] files)
        {
            foreach (string file in files)
            {
                if (!Data.User.sharefile.Contains(file))
                {
                    Data.User.sharefile.Add(file);
                }
            }
            File.WriteAllText("Share", JsonConvert.SerializeObject(Data.User.sharefile));
            ThreadPool.QueueUserWorkItem(o => Function.PushFile());
        }

        //开启或停止分享
        private void checks_Click(object sender, RoutedEventArgs e)
        {
            if (checks.IsChecked != true)
            {
                ThreadPool.QueueUserWorkItem(o => frps.stopFrps());
            }
            else if (Data.User.islogin)
            {
                ThreadPool.QueueUserWorkItem(o => Function.PushFile());
            }
            else
            {
                checks.IsChecked = false;
                MainWindow.form_main.ShowBox("您需要先进行登录!", DefaultButton.Yes1, MessageBoxIcon.Warning);
            }
        }

        //访问密码
        private void Look_Click(object sender, RoutedEventArgs e)
        {
            new add_look((Data.share_file)((Button)sender).Tag)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = MainWindow.form_main
            }.ShowDialog();
        }

        //移除分享
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            string path = ((Data.share_file)((Button)sender).Tag).full;
            ThreadPool.QueueUserWorkItem(o =>
            {
                Function.updateShare(true, path);
                model.remove_share(path);
                Function.PushFile();
            });
        }
    }
}
