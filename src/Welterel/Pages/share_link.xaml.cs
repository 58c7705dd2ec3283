/*
 * Shows a share URL in a window and copies it to the clipboard behind a fixed prefix. The
 * constructor stores the newest instance in form_main, set_url fills the box, and the button
 * copies the text and reports success through the main window.
 */
using Welterel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Welterel.Pages
{
    /// <summary>
    /// share_link.xaml 的交互逻辑
    /// </summary>
    public partial class share_link : Window
    {
        /// <summary>
        /// Each new instance overwrites this, so it points at the last window constructed.
        /// </summary>
        public static share_link form_main;
        public string sharetext = "来自极流快传分享：";


        public share_link()
        {
            InitializeComponent();
            form_main = this;
        }

        public void set_url(string url)
        {
            url_box.Text = url;

        }



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // An empty box copies nothing and shows no message.
            if (url_box.Text != "")
            {
                url_box.SelectAll();
                Clipboard.SetDataObject(sharetext+ url_box.Text);
                MainWindow.form_main.ShowBox("复制成功",Panuon.UI.Silver.DefaultButton.Button2,Panuon.UI.Silver.MessageBoxIcon.Success);

            }
        }
    }
}
