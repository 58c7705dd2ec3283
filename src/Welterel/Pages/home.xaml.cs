/*
 * Home page holding a static map from selected file categories to the value Lib.Function.getExt
 * returns for each, seeded with six categories when it is built. Tagged toggle buttons add or
 * remove categories in that map, Enter in the search box runs Lib.Function.search, and another
 * button opens a modal note dialog. form_main points at the most recently built page.
 */
using Welterel.Common;
using Panuon.UI.Silver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welterel.Pages
{
    /// <summary>
    /// home.xaml 的交互逻辑
    /// </summary>
    public partial class HomePage : UserControl
    {
        public static Dictionary<string, string> ExtensionMap = new Dictionary<string, string>();
        public static HomePage form_main;
        public HomePage()
        {
            InitializeComponent();
            form_main = this;
            push_ext();
        }
        public void push_ext()
        {
            string[] allext = new string[] { "image", "mp3", "video", "doc", "rar", "exe" };
            // Dictionary.Add throws on an existing key, and the map is static, so seeding it again
            // in a second page instance throws on the first key, "image".
            foreach (string key in allext)
            {
                ExtensionMap.Add(key, Lib.Function.getExt(key));
            }
        }
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        private void Search_box_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Lib.Function.search();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            string key = (string)btn.Tag;
            // A button showing √ adds its Tag category and switches to ×, and any other button
            // removes it and switches to √. The ContainsKey checks stop Add from throwing when a
            // category, such as a seeded "mp3", is already present.
            if (btn.Content.ToString().Contains("√"))
            {
                if (!ExtensionMap.ContainsKey(key))
                {
                    ExtensionMap.Add(key, Lib.Function.getExt(key));
                }
                btn.Content = btn.Content.ToString().Replace('√', '×');
            }
            else
            {
                if (ExtensionMap.ContainsKey(key))
                {
                    ExtensionMap.Remove(key);
                }
                btn.Content = btn.Content.ToString().Replace('×', '√');
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            note form = new note();
            form.Owner = MainWindow.form_main;
            form.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            form.ShowDialog();
        }
    }
}
