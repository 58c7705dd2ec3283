using System.Net;
using System.Net.Sockets;
using System.Web;
using Lib;
using Xunit;

namespace Welterel.Tests
{
    public class ToolTests
    {
        private static readonly string key = Tool.GetKeyMd5Hash(Function.keys);

        // A server reply as login.xaml.cs reads it: DES over Base64 of the JSON.
        [Fact]
        public void Des_and_Base64_round_trip_with_the_client_key()
        {
            string json = "{\"code\":1,\"name\":\"极流\"}";
            string sealed_text = Tool.DesEncrypt(Tool.Base64Encode(json), key);

            Assert.NotEqual(Tool.Base64Encode(json), sealed_text);
            Assert.Equal(json, Tool.Base64Decode(Tool.DesDecrypt(sealed_text, key)));
            Assert.Equal("", Tool.DesDecrypt(sealed_text, Tool.GetKeyMd5Hash("another key")));
        }

        // results.xaml.cs parses the size back to decide what may be watched.
        [Fact]
        public void File_sizes_take_the_form_results_parses()
        {
            Assert.Equal("512B", Tool.GetFileSize(512));
            Assert.Equal("300KB", Tool.GetFileSize(300 * 1024));
            Assert.Equal("12.5MB", Tool.GetFileSize(12 * 1024 * 1024 + 512 * 1024));
            Assert.Equal(12.5f, float.Parse(Tool.GetFileSize(12 * 1024 * 1024 + 512 * 1024).Replace("KB", "").Replace("MB", "")));
        }

        [Fact]
        public void Unix_time_becomes_local_minutes()
        {
            DateTimeOffset time = new DateTimeOffset(2024, 3, 5, 8, 9, 30, TimeSpan.Zero);
            Assert.Equal(time.LocalDateTime.ToString("yyyy-MM-dd HH:mm"), Tool.toTime(time.ToUnixTimeSeconds().ToString()));
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}$", Tool.toTime("0"));
        }

        [Fact]
        public void Post_sends_form_fields_and_Get_returns_the_body()
        {
            int port = FreePort();
            using HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    byte[] reply = System.Text.Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + body);
                    ctx.Response.OutputStream.Write(reply);
                    ctx.Response.Close();
                }
            });
            string url = "http://127.0.0.1:" + port + "/";

            string posted = Tool.Post(url + "index/updatelist", new Dictionary<string, string> { { "json", "a+b/c==" }, { "files[图.png|_ .png]", "x|_y" } });
            Assert.StartsWith("POST /index/updatelist ", posted);
            var form = HttpUtility.ParseQueryString(posted.Substring("POST /index/updatelist ".Length));
            Assert.Equal("a+b/c==", form["json"]);
            Assert.Equal("x|_y", form["files[图.png|_ .png]"]);

            Assert.Equal("GET /user/checkInfo?token=t ", Tool.Get(url + "user/checkInfo?token=t"));
        }

        [Fact]
        public void Post_and_Get_give_nothing_when_nothing_answers()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            Assert.Equal("", Tool.Get(url + "user/checkInfo"));
            Assert.Equal("", Tool.Post(url + "user/login", new Dictionary<string, string> { { "username", "a" } }));
        }

        internal static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
