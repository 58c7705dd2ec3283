using Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Welterel.Pages
{
    /// <summary>
    /// login_qq.xaml 的交互逻辑：绑定QQ（isbind）或用已绑定的QQ登录
    /// </summary>
    public partial class login_qq : WindowX
    {
        public static login_qq form_main;
        private bool isbind;
        public login_qq(bool isbind)
        {
            InitializeComponent();
            form_main = this;
            this.isbind = isbind;
            Title = isbind ? "绑定QQ" : "QQ登录";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string qq_number = qq.Text;
            if (qq_number.IsNullOrEmpty())
            {
                MainWindow.form_main.ShowBox("请输入QQ号", DefaultButton.YesOK, MessageBoxIcon.Warning);
                return;
            }
            Dictionary<string, string> values = new Dictionary<string, string> { { "qq", qq_number } };
            if (isbind)
            {
                values.Add("token", Data.server.token);
            }
            ThreadPool.QueueUserWorkItem(o =>
            {
                string result = Tool.Post(Data.server.host + (isbind ? "user/bindqq" : "user/qqlogin"), values);
                if (result == "")
                {
                    MainWindow.form_main.ShowBox("服务器暂无反馈", DefaultButton.YesOK, MessageBoxIcon.Error);
                    return;
                }
                result = Tool.DesDecrypt(result, Tool.GetKeyMd5Hash(Function.keys));
                JObject json = (JObject)JsonConvert.DeserializeObject(Tool.Base64Decode(result));
                if (json["code"].ToString() == "0")
                {
                    MainWindow.form_main.ShowBox(json["msg"].ToString(), DefaultButton.YesOK, MessageBoxIcon.Warning);
                    return;
                }
                if (isbind)
                {
                    Data.User.qq = qq_number;
                    ProfilePage.form_main.Dispatcher.Invoke(() =>
                    {
                        ProfilePage.form_main.bind_qq.Text = qq_number;
                    });
                    ProfilePage.form_main.update_qq();
                    MainWindow.form_main.ShowBox("绑定成功", DefaultButton.YesOK, MessageBoxIcon.Success);
                }
                else
                {
                    login.form_main.set_infos(json["username"].ToString(), json["password"].ToString());
                }
                Dispatcher.Invoke(() => Close());
            });
        }
    }
}
