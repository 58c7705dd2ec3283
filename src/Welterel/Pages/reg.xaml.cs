using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;

using Welterel.Data;
using Lib;
using Function = Welterel.Common.Function;


namespace Welterel.Pages
{
    public partial class reg : UserControl
    {
        public reg()
        {
            InitializeComponent();
            reg.form_main = this;
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Function.loadview("login");
        }

        public void set_btns()
        {
            reg.form_main.Dispatcher.Invoke(delegate()
            {
                this.code_btn.IsEnabled = false;
            });
            ThreadPool.QueueUserWorkItem(delegate(object o)
            {
                reg.form_main.Dispatcher.Invoke(delegate()
                {
                    this.code_btn.Content = "60秒后重试";
                });
                for (int i = 1; i <= 60; i++)
                {
                    Thread.Sleep(1000);
                    if (60 - i > 0)
                    {
                        reg.form_main.Dispatcher.Invoke(delegate()
                        {
                            this.code_btn.Content = 60 - i + "秒后重试";
                        });
                    }
                }
                reg.form_main.Dispatcher.Invoke(delegate()
                {
                    this.code_btn.IsEnabled = true;
                    this.code_btn.Content = "获取验证码";
                });
            });
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string phoneText = this.phone.Text;
            string codeText = this.code.Text;
            string username = this.usernames.Text;
            string password = this.passwords.Password;
            string confirmPassword = this.passwords1.Password;
            if (username.IsNullOrEmpty())
            {
                MainWindow.form_main.ShowBox("用户名不可为空", DefaultButton.YesOK, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
            }
            else if (password.IsNullOrEmpty())
            {
                MainWindow.form_main.ShowBox("密码不可为空", DefaultButton.YesOK, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
            }
            else if (password != confirmPassword)
            {
                MainWindow.form_main.ShowBox("两次密码输入不一致", DefaultButton.YesOK, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
            }
            else if (phoneText.IsNullOrEmpty())
            {
                MainWindow.form_main.ShowBox("请输入手机号后再试", DefaultButton.YesOK, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
            }
            else if (codeText.IsNullOrEmpty())
            {
                MainWindow.form_main.ShowBox("请输入验证码后再试", DefaultButton.YesOK, MessageBoxIcon.Warning, MessageBoxButton.OK, "提示");
            }
            else
            {
                ThreadPool.QueueUserWorkItem(delegate(object o)
                {
                    MainWindow.form_main.Dispatcher.Invoke(delegate()
                    {
                        MainWindow.pending = PendingBox.Show("正在注册中...", "请耐心等待", false, MainWindow.form_main);
                    });
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("username", username);
                    dictionary.Add("phone", phoneText);
                    dictionary.Add("code", codeText);
                    dictionary.Add("password", password);
                    string response = Tool.Post(server.host + "user/reg", dictionary);
                    MainWindow.form_main.Dispatcher.Invoke(delegate()
                    {
                        MainWindow.pending.Close();
                    });
                    if (!Extension.IsNullOrEmpty(response))
                    {
                        JObject json = (JObject)JsonConvert.DeserializeObject(response);
                        if (json["code"].ToString() != "0")
                        {
                            MainWindow.form_main.ShowBox(json["msg"].ToString(), DefaultButton.YesOK, MessageBoxIcon.Error, MessageBoxButton.OK, "提示");
                        }
                        else
                        {
                            MainWindow.form_main.ShowBox(json["msg"].ToString(), DefaultButton.YesOK, MessageBoxIcon.Success, MessageBoxButton.OK, "提示");
                            Function.loadview("login");
                            login.form_main.set_infos(username, password);
                        }
                    }
                    else
                    {
                        MainWindow.form_main.ShowBox("服务器暂无反馈", DefaultButton.YesOK, MessageBoxIcon.Info, MessageBoxButton.OK, "提示");
                    }
                });
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (this.phone.Text == "")
            {
                MainWindow.form_main.ShowBox("请填写手机号后再试!", DefaultButton.YesOK, MessageBoxIcon.Success, MessageBoxButton.OK, "提示");
                return;
            }
            Data.Data.isreg = true;
            server.sms_phone = this.phone.Text;
            Window window = new vodes();
            window.Owner = MainWindow.form_main;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        public static reg form_main;
    }
}
