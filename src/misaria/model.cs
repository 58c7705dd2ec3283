using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;

using System.IO;

namespace misaria
{
    public class model
    {
        //公共
        public static string path = "";
        //数据库
        static SQLiteConnection conn = null;
        
        public static bool Open()
        {
            bool isok = false;
            if (File.Exists(model.path))
            {
                try
                {
                    conn = new SQLiteConnection("data source=" + model.path);
                    conn.Open();
                    Console.WriteLine("打开数据库成功");
                    isok = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine("打开数据失败：" + e.Message);
                    isok = false;
                }
            }
            return isok;
        }
        public static void ExecuteQuery(string sql)
        {
            if (!Open())
            {
                return;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = sql;
            var reader = Command.ExecuteReader();
            while (reader.Read())
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    Console.Write(string.Format("{0},", reader[i] + ""));
                }
                Console.WriteLine();
            }

            reader.Close();
        }

        /// <summary>
        /// 添加资源列表
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="path"></param>
        /// <param name="password"></param>
        public static void add_share(string cloudid, string path, string password)
        {
            if (!Open())
            {
                return;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "INSERT INTO db_share(cloud_id,path,password) VALUES(@cloud_id,@path,@password)";
            Command.Parameters.Add("cloud_id", System.Data.DbType.Int32).Value = int.Parse(cloudid);
            Command.Parameters.Add("path", System.Data.DbType.String).Value = path;
            Command.Parameters.Add("password", System.Data.DbType.String).Value = password;
            Command.ExecuteNonQuery();
        }
        /// <summary>
        /// 删除资源列表
        /// </summary>
        /// <param name="path"></param>
        public static void remove_share(string path)
        {
            if (!Open())
            {
                return;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "DELETE FROM db_share WHERE path=@path";
            Command.Parameters.Add("path", System.Data.DbType.String).Value = path;
            Command.ExecuteNonQuery();
        }
        /// <summary>
        /// 删除所有资源
        /// </summary>
        public static void remove_share_all()
        {
            if (!Open())
            {
                return;
            }
            var Command = conn.CreateCommand();
            Command.CommandText = "DELETE FROM db_share where 1=1";
            Command.ExecuteNonQuery();
        }
        /// <summary>
        /// 更新资源密码
        /// </summary>
        /// <param name="path"></param>
        /// <param name="password"></param>
        public static void update_share_password(string path, string password)
        {
            if (!Open())
            {
                return;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "UPDATE db_share SET password=@password WHERE path=@path";
            Command.Parameters.Add("password", System.Data.DbType.String).Value = password;
            Command.Parameters.Add("path", System.Data.DbType.String).Value = path;
            Command.ExecuteNonQuery();
        }
        /// <summary>
        /// 查询资源密码
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string find_share_password(string path)
        {
            if (!Open())
            {
                return "";
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "select * from db_share where path=@path limit 1";
            Command.Parameters.Add("path", System.Data.DbType.String).Value = path;
            var reader = Command.ExecuteReader();
            string p = "";
            while (reader.Read())
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    Console.Write(string.Format("{0},", reader[i] + ""));
                    if (i == 3)
                    {
                        if (reader[i] + "" != "")
                        {
                            p = reader[i] + "";
                        }
                    }
                }
            }

            reader.Close();
            return p;
        }
        /// <summary>
        /// 查询账号
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string,string> find_user()
        {
            if (!Open())
            {
                return null;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "select * from db_user limit 1";
            var reader = Command.ExecuteReader();
            Dictionary<string, string> user = new Dictionary<string, string>();
            while (reader.Read())
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    if (i == 0)
                    {
                        user["username"] = reader[i] + "";
                    }
                    else
                    {
                        user["password"] = reader[i] + "";
                    }
                }
            }

            reader.Close();
            return user;
        }
        /// <summary>
        /// 添加登录账号
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public static void add_user(string username,string password)
        {
            if (!Open())
            {
                return;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "INSERT INTO db_user(username,password) VALUES(@username,@password)";
            Command.Parameters.Add("username", System.Data.DbType.String).Value = username;
            Command.Parameters.Add("password", System.Data.DbType.String).Value = password;
            Command.ExecuteNonQuery();
        }
        /// <summary>
        /// 修改登录密码
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public static void update_user_password(string username, string password)
        {
            if (!Open())
            {
                return;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "UPDATE db_user SET username=@username,password=@password";
            Command.Parameters.Add("username", System.Data.DbType.String).Value = username;
            Command.Parameters.Add("password", System.Data.DbType.String).Value = password;
            Command.ExecuteNonQuery();
        }
        /// <summary>
        /// 确认token
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static string find_token(string token)
        {
            if (!Open())
            {
                return "";
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "select * from db_check where token=@token limit 1";
            Command.Parameters.Add("token", System.Data.DbType.String).Value = token;
            var reader = Command.ExecuteReader();
            string p = "-1";
            while (reader.Read())
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    Console.Write(string.Format("{0},", reader[i] + ""));
                    if (i == 2)
                    {
                        p = reader[i] + "";
                    }
                }
            }

            reader.Close();
            return p;
        }
        /// <summary>
        /// 添加token
        /// </summary>
        /// <param name="token"></param>
        /// <param name="add_time"></param>
        /// <param name="check_time"></param>
        public static void add_token(string token,string add_time,string check_time="")
        {
            if (!Open())
            {
                return;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "INSERT INTO db_check(token,add_time,check_time) VALUES(@token,@add_time,@check_time)";
            Command.Parameters.Add("token", System.Data.DbType.String).Value = token;
            Command.Parameters.Add("add_time", System.Data.DbType.String).Value = add_time;
            Command.Parameters.Add("check_time", System.Data.DbType.String).Value = check_time;
            Command.ExecuteNonQuery();
        }
        /// <summary>
        /// 更新token确认时间
        /// </summary>
        /// <param name="token"></param>
        /// <param name="check_time"></param>
        public static void update_token(string token,string check_time)
        {
            if (!Open())
            {
                return;
            }
            SQLiteCommand Command = conn.CreateCommand();
            Command.CommandText = "UPDATE db_check SET check_time=@check_time WHERE token=@token";
            Command.Parameters.Add("token", System.Data.DbType.String).Value = token;
            Command.Parameters.Add("check_time", System.Data.DbType.String).Value = check_time;
            Command.ExecuteNonQuery();
        }
    }
}
