/*
 * Dialog for editing a share's access password. It prefills the box from the model lookup keyed by
 * the share's full path, and on click it saves the edited password under that same key, shows a
 * success message on the main window and closes.
 */
using Panuon.UI.Silver;
using System.Windows;
using System.Windows.Controls;

namespace Welterel.Pages
{
    /// <summary>
    /// add_look.xaml 的交互逻辑
    /// </summary>
    public partial class add_look : WindowX
    {
        public Data.share_file infos;
        public add_look(Data.share_file info)
        {
            InitializeComponent();
            string code = model.find_share_password(info.full);
            if (code != "")
            {
                passwords.Password = code;
            }
            infos = info;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no share stored, the click does nothing and the dialog stays open.
            if (infos != null)
            {
                model.update_share_password(infos.full, passwords.Password);
                MainWindow.form_main.Dispatcher.Invoke(() =>
                {
                    MainWindow.form_main.ShowBox("访问密码已更新", DefaultButton.None, MessageBoxIcon.Success);
                });
                this.Close();
            }
        }
    }
}
