/*
 * Log page whose grid takes a static observable collection of file-name, user and time records as
 * its data context, so every LogPage shares the same entries and changes raise collection
 * notifications.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;

namespace Welterel.Pages
{
    /// <summary>
    /// log.xaml 的交互逻辑
    /// </summary>
    public partial class LogPage : UserControl
    {
        public static ObservableCollection<Customer> custdata = new ObservableCollection<Customer>();
        public LogPage()
        {
            InitializeComponent();
            LogGrid.DataContext = custdata;
        }
        public class Customer
        {
            public string filename { get; set; }
            public string duser { get; set; }
            public string dtime { get; set; }
        }
    }
}
