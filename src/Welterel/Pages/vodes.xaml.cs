/*
 * Shows a captcha image fetched from the server, then sends the typed code with the stored phone
 * number to request an SMS. GetImageUrl saves the session cookie from the captcha response into
 * server.cookies, and the SMS request sends that cookie back, so an image must be loaded before a
 * code is submitted. Network calls run on thread-pool threads, and control changes go through the
 * window's dispatcher, because WPF controls may only be changed on their owning thread. On success
 * set_btns is called on reg or forgetpwd, and the window closes.
 */
using Welterel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.UI.Silver;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


namespace Welterel.Pages
{
    /// <summary>
    /// vodes.xaml 的交互逻辑
    /// </summary>
    public partial class vodes : WindowX
    {
        /// <summary>
        /// Set by the constructor; the background callbacks use it to reach the dispatcher and to
        /// close the window.
        /// </summary>
        public static vodes form_main;



        public vodes()
        {
            InitializeComponent();
            Icon = MainWindow.form_main.Icon;
            form_main = this;
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {

                // A timestamp is appended to the query so each load requests a fresh image; the
                // bytes are turned into a bitmap on the UI thread.
                byte[] image_bytes = GetImageUrl(Data.server.host + "user/vcode?t=" + Lib.Function.GetTimeStamp());

                MemoryStream ms = new MemoryStream(image_bytes);
               
                form_main.Dispatcher.Invoke(() => {


                    image.Source = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);


                });
            }));
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Repeats the constructor's load, which also replaces the stored cookie when the
            // server sends a new one.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                
                byte[] image_bytes = GetImageUrl(Data.server.host + "user/vcode?t=" + Lib.Function.GetTimeStamp());
               
                MemoryStream ms = new MemoryStream(image_bytes);
                
                form_main.Dispatcher.Invoke(() => {


                    image.Source = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);


                });
            }));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string codes = code.Text;
            if (codes.IsNullOrEmpty())
            {

                MainWindow.form_main.ShowBox("验证码不可为空",Panuon.UI.Silver.DefaultButton.Button2, Panuon.UI.Silver.MessageBoxIcon.Warning);
                return;
            }

            // Only codes shorter than five characters are stopped here; longer input goes on to
            // the server.
            if (codes.Length<5)
            {
                MainWindow.form_main.ShowBox("验证码的长度为5位,检查后在进行提交", Panuon.UI.Silver.DefaultButton.Button2, Panuon.UI.Silver.MessageBoxIcon.Warning);
                return;
            }


            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {

                // Get returns an empty string when the request fails, and in that case no message
                // is shown and the window stays open.
                string result= Get(Welterel.Data.server.host + "user/sendSMS?code="+ codes+ "&phone="+server.sms_phone,server.cookies);

                if (result != "")
                {
                    JObject json = (JObject)JsonConvert.DeserializeObject(result);

                    // Replies with one property or fewer are ignored. Otherwise code "0" shows the
                    // message as a warning. Any other code shows it as success, calls set_btns on
                    // reg when Data.Data.isreg is true and on forgetpwd when it is false, then
                    // closes this window on the UI thread.
                    if (json.Count>1)
                    {
                        if (json["code"].ToString() == "0")
                        {
                            MainWindow.form_main.ShowBox(json["msg"].ToString(), Panuon.UI.Silver.DefaultButton.Button2, Panuon.UI.Silver.MessageBoxIcon.Warning);
                        }
                        else
                        {
                            MainWindow.form_main.ShowBox(json["msg"].ToString(), Panuon.UI.Silver.DefaultButton.Button2, Panuon.UI.Silver.MessageBoxIcon.Success); 
                            if (Data.Data.isreg)
                            {
                                Pages.reg.form_main.set_btns();
                            }
                            else
                            {
                                Pages.forgetpwd.form_main.set_btns();
                            }
                            form_main.Dispatcher.Invoke(() => {
                                form_main.ForceClose();

                            });
                        }

                       
                    }

  
                }



            }));


          


        }

        /// <summary>
        /// Sends a GET with the given cookie header and returns the whole body as text. If anything
        /// throws, it logs the URL and message to the console and returns an empty string.
        /// </summary>
        public static string Get(string url, string cookies)
        {
            string rs = "";

            try
            {
                HttpWebRequest thisRequest = (HttpWebRequest)WebRequest.Create(url);

                //请求头集合
                thisRequest.Headers.Add("Cookie", cookies);

                var context = thisRequest.GetResponse().GetResponseStream();

                try
                {
                    using (StreamReader sr = new StreamReader(context))

                    {
                        rs = sr.ReadToEnd();
                    }
                }
                finally
                {
                    context.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GET失败：" + url + "===" + ex.Message);
            }
            return rs;
        }

        public byte[] GetImageUrl(string httpUrl)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpUrl);


            if (Data.server.cookies != "")
            {
                //请求头集合
                request.Headers.Add("Cookie", Data.server.cookies);
            }





            request.ServicePoint.Expect100Continue = false;
            request.Method = "GET";
            request.KeepAlive = true;
            request.ContentType = "image/png";



            HttpWebResponse response = (HttpWebResponse)request.GetResponse();


            // The cookie is stored with its path attribute removed, so name=value; path=/ becomes
            // name=value; otherwise the stored value is kept.
            var reps_header = response.Headers.Get("Set-Cookie");
            if (!reps_header.IsNullOrEmpty())
            {
                Data.server.cookies = reps_header.Replace("; path=/", "");
            }

            using (var stream = response.GetResponseStream())
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] bytes = new byte[1024];

                    int n = 0;

                    // The first pass writes zero bytes, and each later pass appends the chunk read
                    // on the pass before; the loop ends when Read returns 0 at the end of the
                    // stream.
                    do
                    {
                        ms.Write(bytes, 0, n);

                        n = stream.Read(bytes, 0, bytes.Length);


                    } while (n != 0);


                    return ms.ToArray();
                }
            }
        }
    }
}
