// Stand-in for Welterel's backend server (Data.server.host: user/... and index/...), which can't be had.
// One HttpListener on localhost, its state in memory: accounts, captchas, SMS codes (printed here,
// SMS is not rebuilt), shared and cloud file lists, links. It answers each path in the form its caller
// in the client reads: plain JSON, or JSON in Base64 under DES with the client's Function.keys.
// It also serves the cloud stand-in's bucket folders (stubs/CloudSdk) under cloud/<bucket>/<key>.
// Start: dotnet run --project stubs/server [port]; by default the port of App.config's host.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

class Account
{
    public int id;
    public string name, password, phone, qq = "", token = "", sub, local_ip = "", hostname = "";
}

class Row
{
    public int id;
    public Account owner;
    public string filename, full, ext, size, url = "";
    public long update_time;
}

static class Program
{
    const string Keys = "YOUR_DES_KEY"; // Lib.Function.keys in the client
    static string host;
    static readonly List<Account> accounts = new();
    static readonly List<Row> shares = new(), clouds = new();
    static readonly Dictionary<string, string> captchas = new(), sms = new();
    static readonly List<string> links = new();
    static int next_id = 1;

    static void Main(string[] args)
    {
        host = args.Length > 0 ? "http://localhost:" + args[0] + "/"
            : XDocument.Load(Path.Combine(AppContext.BaseDirectory, "App.config")).Descendants("add").First(e => (string)e.Attribute("key") == "host").Attribute("value").Value;
        HttpListener listener = new();
        listener.Prefixes.Add(host);
        listener.Start();
        Console.WriteLine("Welterel server stand-in on " + host);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        try
        {
            string path = ctx.Request.Url.AbsolutePath.Trim('/');
            if (path.StartsWith("cloud/"))
            {
                ServeCloud(ctx, path.Substring(6));
                return;
            }
            Dictionary<string, string> q = Form(ctx.Request.Url.Query.TrimStart('?'));
            foreach (var pair in Form(new StreamReader(ctx.Request.InputStream).ReadToEnd()))
            {
                q[pair.Key] = pair.Value;
            }
            lock (accounts)
            {
                Route(ctx, path, q);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(ctx.Request.Url + ": " + e.Message);
            ctx.Response.StatusCode = 500;
        }
        ctx.Response.Close();
    }

    static void Route(HttpListenerContext ctx, string path, Dictionary<string, string> q)
    {
        string v(string key) => q.TryGetValue(key, out string value) ? value : "";
        Account by_token = accounts.Find(a => a.token != "" && a.token == v("token"));
        switch (path)
        {
            case "user/vcode":
                string session = ctx.Request.Cookies["PHPSESSID"]?.Value ?? Guid.NewGuid().ToString("N");
                captchas[session] = Digits(5);
                ctx.Response.AppendHeader("Set-Cookie", "PHPSESSID=" + session + "; path=/");
                ctx.Response.ContentType = "image/bmp";
                Write(ctx, Captcha(captchas[session]));
                break;
            case "user/sendSMS":
                string sid = ctx.Request.Cookies["PHPSESSID"]?.Value ?? "";
                if (v("phone") == "" || !captchas.TryGetValue(sid, out string captcha) || !captcha.Equals(v("code"), StringComparison.OrdinalIgnoreCase))
                {
                    Json(ctx, new { code = 0, msg = "图形验证码错误" });
                    break;
                }
                captchas.Remove(sid);
                sms[v("phone")] = Digits(6);
                Console.WriteLine("SMS to " + v("phone") + ": " + sms[v("phone")]);
                Json(ctx, new { code = 1, msg = "短信验证码已发送" });
                break;
            case "user/reg":
                if (!SmsOk(v("phone"), v("code")))
                    Json(ctx, new { code = 1, msg = "短信验证码错误" });
                else if (accounts.Exists(a => a.name == v("username")))
                    Json(ctx, new { code = 1, msg = "用户名已存在" });
                else
                {
                    int id = next_id++;
                    accounts.Add(new Account { id = id, name = v("username"), password = v("password"), phone = v("phone"), sub = "u" + id });
                    Json(ctx, new { code = 0, msg = "注册成功" });
                }
                break;
            case "user/getpassword":
                Account owner = accounts.Find(a => a.phone == v("phone"));
                if (owner == null || !SmsOk(v("phone"), v("code")))
                    Json(ctx, new { code = 1, msg = owner == null ? "该手机号未注册" : "短信验证码错误" });
                else
                {
                    owner.password = v("password");
                    Json(ctx, new { code = 0, msg = "密码已重置" });
                }
                break;
            case "user/login":
                Account user = accounts.Find(a => a.name == v("username") && a.password == v("password"));
                if (user == null)
                {
                    Des(ctx, new { code = 0, msg = "用户名或密码错误" });
                    break;
                }
                user.token = Guid.NewGuid().ToString("N");
                Des(ctx, new { code = 1, name = user.name, id = user.id.ToString(), phone = user.phone, sub = user.sub, qq = user.qq, viptime = "", type = "0", token = user.token,
                    setting = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cloud.json"))) });
                break;
            case "user/checkInfo":
                Json(ctx, new { code = by_token == null ? 0 : 1 });
                break;
            case "user/loginout":
                if (by_token != null) by_token.token = "";
                Json(ctx, new { code = 1, msg = "已退出" });
                break;
            case "user/updatepassword":
                if (by_token == null || by_token.password != v("old"))
                    Des(ctx, new { code = 0, msg = by_token == null ? "登录已失效" : "原密码错误" });
                else
                {
                    by_token.password = v("new");
                    Des(ctx, new { code = 1, msg = "修改成功" });
                }
                break;
            case "user/bindqq":
                if (by_token == null || v("qq") == "" || accounts.Exists(a => a.qq == v("qq")))
                    Des(ctx, new { code = 0, msg = by_token == null ? "登录已失效" : "该QQ已绑定账号" });
                else
                {
                    by_token.qq = v("qq");
                    Des(ctx, new { code = 1, msg = "绑定成功" });
                }
                break;
            case "user/qqlogin":
                Account bound = accounts.Find(a => a.qq != "" && a.qq == v("qq"));
                Des(ctx, bound == null ? new { code = 0, msg = "该QQ尚未绑定账号" } : (object)new { code = 1, username = bound.name, password = bound.password });
                break;
            case "index/getPort":
                JsonNode info = JsonNode.Parse(Undes(v("info")));
                Account pc = accounts.Find(a => a.id.ToString() == (string)info["uid"]);
                if (pc != null)
                {
                    pc.local_ip = (string)info["local_ip"];
                    pc.hostname = (string)info["hostname"];
                }
                Write(ctx, Encoding.UTF8.GetBytes(pc == null ? "error" : "ok"));
                break;
            case "index/updatelist":
                Account sharer = accounts.Find(a => a.id == Unwrap(v("u")) - 1000);
                if (sharer == null) break;
                List<Row> rows = new();
                foreach (JsonNode item in JsonNode.Parse(Undes(v("json"))).AsArray())
                {
                    string full = (string)item["fullpath"];
                    rows.Add(new Row
                    {
                        id = shares.Find(r => r.owner == sharer && r.full == full)?.id ?? next_id++, owner = sharer, full = full,
                        filename = (string)item["filename"], ext = (string)item["ext"], size = Size(long.Parse((string)item["size"])),
                        update_time = (DateTime.TryParse((string)item["update_time"], out DateTime t) ? new DateTimeOffset(t) : DateTimeOffset.Now).ToUnixTimeSeconds()
                    });
                }
                shares.RemoveAll(r => r.owner == sharer);
                shares.AddRange(rows);
                Des(ctx, rows.Select(r => new { id = r.id.ToString(), file = r.filename, full = r.full, size = r.size, update_time = r.update_time.ToString() }));
                break;
            case "index/saveCloud":
                Account uploader = accounts.Find(a => a.id.ToString() == v("u"));
                foreach (var pair in q.Where(p => p.Key.StartsWith("files[") && uploader != null))
                {
                    string[] name = pair.Key.Substring(6).TrimEnd(']').Split("|_");
                    string[] value = pair.Value.Split("|_");
                    clouds.RemoveAll(r => r.url == value[0]);
                    clouds.Add(new Row { id = next_id++, owner = uploader, filename = name[0], ext = name[1].Trim(), url = value[0], size = value[1], full = value[3], update_time = DateTimeOffset.Now.ToUnixTimeSeconds() });
                }
                Write(ctx, Encoding.UTF8.GetBytes(uploader == null ? "error" : "ok"));
                break;
            case "index/getlist":
                string keyword = WebUtility.UrlDecode(v("keyword")); // the client sends it URL-encoded once more
                string[] exts = v("ext").ToLower().Split('|', StringSplitOptions.RemoveEmptyEntries);
                var found = shares.Concat(clouds).Where(r => r.filename.Contains(keyword, StringComparison.OrdinalIgnoreCase)
                    && (exts.Length == 0 || exts.Contains(r.ext.TrimStart('.').ToLower()))).ToList();
                if (found.Count > 0)
                    Des(ctx, found.Select(r => new { id = r.id.ToString(), filename = r.filename, size = r.size, update_time = r.update_time.ToString(), is_grade = "0", ext = r.ext, types = r.url == "" ? "0" : "1", url = r.url }));
                break;
            case "index/create_download":
                Row file = shares.Find(r => r.id == Unwrap(v("qs")) - 1024);
                bool asker = accounts.Exists(a => a.id == Unwrap(v("u")) - 1024);
                Des(ctx, file == null || !asker ? new { url = "", md5 = "", local_ip = "", hostname = "" }
                    : new { url = file.owner.sub, md5 = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(file.full))), local_ip = file.owner.local_ip, hostname = file.owner.hostname });
                break;
            case "index/createlink":
                if (by_token == null)
                {
                    Des(ctx, new { code = 0, msg = "登录已失效" });
                    break;
                }
                links.Add(v("url"));
                Des(ctx, new { code = 1, url = host + "s/" + links.Count });
                break;
            default:
                if (path.StartsWith("s/") && int.TryParse(path.Substring(2), out int link) && link >= 1 && link <= links.Count)
                    ctx.Response.Redirect(links[link - 1]);
                else
                    ctx.Response.StatusCode = 404;
                break;
        }
    }

    static void ServeCloud(HttpListenerContext ctx, string key)
    {
        string root = Environment.GetEnvironmentVariable("WELTEREL_CLOUD");
        root = Path.GetFullPath(string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "welterel_cloud") : root);
        string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(key)));
        if (!file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file))
        {
            ctx.Response.StatusCode = 404;
            ctx.Response.Close();
            return;
        }
        using (FileStream stream = File.OpenRead(file))
        {
            ctx.Response.ContentLength64 = stream.Length;
            stream.CopyTo(ctx.Response.OutputStream);
        }
        ctx.Response.Close();
    }

    static Dictionary<string, string> Form(string text)
    {
        Dictionary<string, string> form = new();
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
        }
        return form;
    }

    static bool SmsOk(string phone, string code)
    {
        bool ok = phone != "" && sms.TryGetValue(phone, out string sent) && sent == code;
        if (ok) sms.Remove(phone);
        return ok;
    }

    static string Digits(int n) => string.Concat(Enumerable.Range(0, n).Select(_ => (char)('0' + Random.Shared.Next(10))));

    // Base64(Base64(n)), as the client encodes ids
    static int Unwrap(string text)
    {
        try { return int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(Convert.FromBase64String(text))))); }
        catch (FormatException) { return -1; }
    }

    // the "12.5MB" form of the client's Tool.GetFileSize
    static string Size(long size)
    {
        string[] units = { "B", "KB", "MB", "GB", "TB" };
        double value = size;
        int i = 0;
        for (; value >= 1024 && i < units.Length - 1; i++) value /= 1024;
        return Math.Round(value, 1) + units[i];
    }

    // DES-CBC with the first 8 hex digits of MD5(Keys) as key and IV, in Base64, as the client's Tool
    static DES Cipher()
    {
        DES des = DES.Create();
        des.Key = des.IV = Encoding.ASCII.GetBytes(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Keys))).Substring(0, 8));
        return des;
    }

    static string Undes(string text)
    {
        using DES des = Cipher();
        return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromBase64String(text), des.IV));
    }

    static void Des(HttpListenerContext ctx, object reply)
    {
        using DES des = Cipher();
        byte[] inner = Encoding.UTF8.GetBytes(Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(reply)));
        Write(ctx, Encoding.UTF8.GetBytes(Convert.ToBase64String(des.EncryptCbc(inner, des.IV))));
    }

    static void Json(HttpListenerContext ctx, object reply) => Write(ctx, JsonSerializer.SerializeToUtf8Bytes(reply));

    static void Write(HttpListenerContext ctx, byte[] body)
    {
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body);
    }

    // A 24-bit BMP of the digits in a 5x7 font, four times enlarged.
    static byte[] Captcha(string code)
    {
        int[][] font =
        {
            new[] { 14, 17, 19, 21, 25, 17, 14 }, new[] { 4, 12, 4, 4, 4, 4, 14 }, new[] { 14, 17, 1, 2, 4, 8, 31 }, new[] { 31, 2, 4, 2, 1, 17, 14 },
            new[] { 2, 6, 10, 18, 31, 2, 2 }, new[] { 31, 16, 30, 1, 1, 17, 14 }, new[] { 6, 8, 16, 30, 17, 17, 14 }, new[] { 31, 1, 2, 4, 8, 8, 8 },
            new[] { 14, 17, 17, 14, 17, 17, 14 }, new[] { 14, 17, 17, 15, 1, 2, 12 }
        };
        const int scale = 4, width = 128, height = 40;
        byte[] pixels = new byte[width * height * 3];
        Array.Fill(pixels, (byte)235);
        for (int c = 0; c < code.Length; c++)
            for (int y = 0; y < 7 * scale; y++)
                for (int x = 0; x < 5 * scale; x++)
                    if ((font[code[c] - '0'][y / scale] >> (4 - x / scale) & 1) == 1)
                    {
                        int at = ((height - 7 - y) * width + 6 + c * 24 + x) * 3; // rows are bottom-up
                        pixels[at] = 160; pixels[at + 1] = 60; pixels[at + 2] = 30;
                    }
        MemoryStream ms = new();
        BinaryWriter w = new(ms);
        w.Write((byte)'B'); w.Write((byte)'M'); w.Write(54 + pixels.Length); w.Write(0); w.Write(54);
        w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24); w.Write(0); w.Write(pixels.Length);
        w.Write(2835); w.Write(2835); w.Write(0); w.Write(0); w.Write(pixels);
        return ms.ToArray();
    }
}
