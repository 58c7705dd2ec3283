/*
 * Backs the download list page. A static ObservableCollection of Customer rows is bound to
 * DownloadGrid, so rows added to custdata from anywhere show up on the page. A row button labelled
 * 目录 opens Explorer on the finished file; any other row button sets that row's is_run to false.
 * The add button opens the new_download dialog.
 */
using Panuon.UI.Silver;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welterel.Pages
{
    /// <summary>
    /// download.xaml 的交互逻辑
    /// </summary>
    public partial class download : UserControl
    {
        /// <summary>
        /// Set by the constructor, so it holds the most recently built page.
        /// </summary>
        public static download form_main;

        /// <summary>
        /// Static, so every instance of the page binds to this one collection and the rows outlast
        /// any single page.
        /// </summary>
        public static ObservableCollection<Customer> custdata = new ObservableCollection<Customer>();
        public static int last_id = 0;
        public download()
        {
            InitializeComponent();
            form_main = this;
            DownloadGrid.DataContext = custdata;
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The button's Content chooses the action, and its Tag carries the row's file_item.
            Button btn = (Button)sender;
            Console.WriteLine(btn.Content);
            Data.file_item file = (Data.file_item)btn.Tag;
            if (btn.Content.ToString() == "目录")
            {
                if (File.Exists(file.fullpath))
                {
                    // The "/select," argument makes Explorer open the folder that contains the
                    // file, with the file selected.
                    Process.Start("Explorer", "/select," + file.fullpath);
                }
                else
                {
                    MainWindow.form_main.ShowBox("文件夹不存在或已被删除!", DefaultButton.YesOK, MessageBoxIcon.Error);
                }
            }
            else
            {
                try
                {
                    // The row Id is read back from the button's MinHeight; for example, MinHeight
                    // 3 gives "3" and then id 3. If parsing fails or no row has that Id, the
                    // exception is only logged.
                    int id = int.Parse(btn.MinHeight.ToString());
                    Console.WriteLine("取消下载,Id:" + id.ToString());
                    // Only the flag changes; the row stays in custdata.
                    custdata.First(c => c.Id == id).is_run = false;
                }
                catch (Exception e1)
                {
                    Console.WriteLine("取消失败：" + e1.Message + e1.StackTrace);
                }
            }
        }
        /// <summary>
        /// One row of the download grid; the cancel button matches its Id.
        /// </summary>
        public class Customer
        {
            public string filename { get; set; }
            public string speed { get; set; }
            public string status1 { get; set; }
            public string icon1 { get; set; }
            public int provalue { get; set; }
            public int provmax { get; set; }
            public Data.file_item FileItem { get; set; }
            public int Id { get; set; }
            public bool is_run { get; set; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal and owned by the main window, so it opens centred over it.
            MainWindow.form_main.Dispatcher.Invoke(()=> {
                new_download window = new new_download();
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = MainWindow.form_main;
                window.ShowDialog();
            });
        }
    }
}
