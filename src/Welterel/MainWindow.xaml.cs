using Panuon.UI.Silver;
using Panuon.UI.Silver.Core;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welterel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : WindowX
    {
        public static MainWindow form_main;
        public static string version = "1.0.0";
        public static bool is_check = false;
        public static bool show_share = false;
        public static PendingHandler pending;

        public MainWindow()
        {
            InitializeComponent();
            form_main = this;
            //本地数据库，缺失时按 db.sql 建立
            model.path = AppDomain.CurrentDomain.BaseDirectory + "welterel.db";
            if (!File.Exists(model.path))
            {
                File.Create(model.path).Close();
                model.ExecuteQuery(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "db.sql"));
            }
            Lib.Function.updateShare();
            Common.Function.loadview("home");
        }

        private void Nav_Click(object sender, RoutedEventArgs e)
        {
            Common.Function.loadview((string)((Button)sender).Tag);
        }

        private void top_search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Lib.Function.search();
            }
        }

        public void Status_Text(string text, Color color)
        {
            Dispatcher.Invoke(() =>
            {
                status_text.Text = text;
                status_text.Foreground = color.ToBrush();
            });
        }

        public void ShowBox(string message, DefaultButton button, MessageBoxIcon icon, MessageBoxButton buttons = MessageBoxButton.OK, string title = "提示")
        {
            Dispatcher.Invoke(() =>
            {
                MessageBoxX.Show(message, title, this, buttons, new MessageBoxXConfigurations
                {
                    MessageBoxIcon = icon,
                    DefaultButton = button
                });
            });
        }

        //为空时显示当前用户名
        public void set_username(string name)
        {
            Dispatcher.Invoke(() =>
            {
                username.Text = name == "" ? Data.User.username : name;
            });
        }

        public void set_headimage(string fileName)
        {
            Dispatcher.Invoke(() =>
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(fileName);
                image.EndInit();
                heads.ImageSource = image;
            });
        }
    }
}
