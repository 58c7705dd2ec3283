using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Welterel.Pages
{
    /// <summary>
    /// openvip.xaml 的交互逻辑
    /// </summary>
    public partial class openvip : UserControl
    {
        public openvip()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("www.transfer-site.example");
        }
    }
}
