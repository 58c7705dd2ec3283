using System.Windows.Controls;

namespace Welterel.Pages
{
    /// <summary>
    /// other.xaml 的交互逻辑
    /// </summary>
    public partial class other : UserControl
    {
        public other()
        {
            InitializeComponent();
        }
    }
}
