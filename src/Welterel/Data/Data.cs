using System.Collections.Generic;
using System.Configuration;
using System.Windows.Controls;

namespace Welterel.Data
{
    //界面与状态
    public class Data
    {
        public static Dictionary<string, UserControl> window = new Dictionary<string, UserControl>();
        public static bool isreg = false;
    }

    //当前用户
    public class User
    {
        public static bool islogin = false;
        public static string username = "";
        public static string userid = "";
        public static string phone = "";
        public static string qq = "";
        public static string viptime = "";
        public static bool isvip = false;
        public static List<string> sharefile = new List<string>();
        public static List<string> uploadfile = new List<string>();
    }

    //服务器与云盘设置
    public class server
    {
        public static string host = ConfigurationManager.AppSettings["host"];
        public static string route = ConfigurationManager.AppSettings["route"];
        public static string route_port = ConfigurationManager.AppSettings["route_port"];
        public static string sub = "";
        public static string token = "";
        public static string pc_id = "";
        public static string cookies = "";
        public static string sms_phone = "";
        public static string cloud_name = "";
        public static string CLOUD_ACCESS_KEY = "";
        public static string CLOUD_SECRET_KEY = "";
        public static string CLOUD_Bucket = "";
        public static string CLOUD_LINK = "";
    }

    //云存储账号
    public class CloudInfo
    {
        public static string qiniu_ak = "";
        public static string qiniu_sk = "";
        public static string qiniu_bucket = "";
        public static string qiniu_link = "";
        public static string aliyun_ak = "";
        public static string aliyun_sk = "";
        public static string aliyun_bucket = "";
        public static string aliyun_EndPoint = "";
        public static string aliyun_link = "";
        public static string ten_region = "";
        public static string ten_appid = "";
        public static string ten_ak = "";
        public static string ten_sk = "";
        public static string ten_bucket = "";
        public static string ten_link = "";
        public static string f_host = "";
        public static string f_user = "";
        public static string f_password = "";
        public static string f_path = "";
        public static string f_url = "";
        public static string f_isport = "";
    }

    //搜索结果与分享的文件
    public class file_item
    {
        public string id { get; set; }
        public string filename { get; set; }
        public string fullpath { get; set; }
        public string ext { get; set; }
        public string size { get; set; }
        public string update_time { get; set; }
        public string pc_id { get; set; }
        public string types { get; set; }
        public string url { get; set; }
    }

    public class files_array
    {
        public List<file_item> list = new List<file_item>();
    }

    //服务器返回的分享记录
    public class share_file
    {
        public string id { get; set; }
        public string file { get; set; }
        public string full { get; set; }
        public string size { get; set; }
        public string update_time { get; set; }
    }

    //云盘文件
    public class cloud_file
    {
        public string file { get; set; }
        public string full { get; set; }
        public string hash { get; set; }
        public string types { get; set; }
        public string size { get; set; }
    }
}
