using Lib;
using Panuon.UI.Silver;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Welterel.Pages
{
    /// <summary>
    /// save.xaml 的交互逻辑
    /// </summary>
    public partial class save : UserControl
    {
        public static save form_main;

        public static ObservableCollection<Customer> custdata = new ObservableCollection<Customer>();
        public save()
        {
            InitializeComponent();
            form_main = this;
            DG1.DataContext = custdata;
        }

        public class Customer
        {
            public string hash { get; set; }
            public string filename { get; set; }
            public string size { get; set; }
            public Data.cloud_file info { get; set; }
            public string types { get; set; }
            public string update { get; set; }
        }

        //上传到云端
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
                Data.User.uploadfile.Clear();
                Data.User.uploadfile.AddRange(dialog.FileNames);
                Function.PushFileToCloud();
            }
        }

        //离线上传
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (!Data.User.islogin)
            {
                MainWindow.form_main.ShowBox("您需要先进行登录!", DefaultButton.Yes1, MessageBoxIcon.Warning);
                return;
            }
            new offUpload
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = MainWindow.form_main
            }.ShowDialog();
        }

        //删除云端文件
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            Customer row = (Customer)((Button)sender).Tag;
            ThreadPool.QueueUserWorkItem(o =>
            {
                switch (row.info.types)
                {
                    case "七牛云":
                        Cloud.delQiniu(row.info.file);
                        break;
                    case "阿里云":
                        Cloud.delAliyun(row.info.file);
                        break;
                    case "腾讯云":
                        Cloud.delTencent(row.info.file);
                        break;
                    case "FTP":
                        Cloud.delFtp(row.info.file);
                        break;
                }
            });
            custdata.Remove(row);
            if (custdata.Count == 0)
            {
                DG1.Visibility = Visibility.Hidden;
                null_image.Visibility = Visibility.Visible;
            }
        }
    }
}
