// Stand-in for the Qiniu SDK (no registry here serves it): uploads, deletes and fetches go to the
// bucket folders of CloudSdk.Bucket; only the members Welterel's Lib/Cloud.cs calls.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using CloudSdk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qiniu.Http;
using Qiniu.IO.Model;
using Qiniu.Util;

namespace Qiniu.Common
{
    public class Config
    {
        // The zone of a bucket here is its folder.
        public static void AutoZone(string accessKey, string bucket, bool useHttps)
        {
            Bucket.Folder(bucket);
        }
    }
}

namespace Qiniu.Http
{
    public class HttpResult
    {
        public int Code { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return "code:" + Code + " text:" + Text;
        }

        internal static HttpResult Done(string bucket, string key)
        {
            return new HttpResult { Code = 200, Text = JsonConvert.SerializeObject(new { key, hash = Bucket.Hash(bucket, key) }) };
        }

        internal static HttpResult Error(int code, string error)
        {
            return new HttpResult { Code = code, Text = JsonConvert.SerializeObject(new { error }) };
        }
    }
}

namespace Qiniu.Util
{
    public class Mac
    {
        public string AccessKey { get; }
        public string SecretKey { get; }

        public Mac(string accessKey, string secretKey)
        {
            AccessKey = accessKey;
            SecretKey = secretKey;
        }
    }

    public class Auth
    {
        // accessKey:sign:policy, the policy and its HMAC-SHA1 in URL-safe Base64.
        public static string CreateUploadToken(Mac mac, string putPolicy)
        {
            string policy = Encode(Encoding.UTF8.GetBytes(putPolicy));
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(mac.SecretKey ?? "")))
            {
                return mac.AccessKey + ":" + Encode(hmac.ComputeHash(Encoding.UTF8.GetBytes(policy))) + ":" + policy;
            }
        }

        private static string Encode(byte[] data)
        {
            return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
        }

        // The policy a token carries, or null when it is not a token or has expired.
        internal static JObject Policy(string token)
        {
            string[] parts = (token ?? "").Split(':');
            if (parts.Length != 3)
            {
                return null;
            }
            JObject policy = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(parts[2].Replace('-', '+').Replace('_', '/'))));
            return (long)policy["deadline"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? null : policy;
        }
    }
}

namespace Qiniu.IO.Model
{
    public delegate void UploadProgressHandler(long uploadedBytes, long totalBytes);

    public delegate UPTS UploadController();

    public enum UPTS { Activated, Suspended }

    public enum ChunkUnit { U128K = 128, U256K = 256, U512K = 512, U1024K = 1024, U2048K = 2048, U4096K = 4096 }

    public class PutPolicy
    {
        public string Scope { get; set; }
        public int? DeleteAfterDays { get; set; }
        private long deadline;

        public void SetExpires(int seconds)
        {
            deadline = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + seconds;
        }

        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(new { scope = Scope, deadline, deleteAfterDays = DeleteAfterDays });
        }
    }
}

namespace Qiniu.IO
{
    public class UploadManager
    {
        private UploadProgressHandler progress;

        public UploadManager(long putThreshold, bool useHttps)
        {
        }

        public void SetUploadProgressHandler(UploadProgressHandler handler)
        {
            progress = handler;
        }

        public HttpResult UploadFile(string localFile, string key, string token)
        {
            return new ResumableUploader(false, ChunkUnit.U4096K).UploadFile(localFile, key, token, null, 1, progress, null);
        }
    }

    public class ResumableUploader
    {
        private readonly long chunk;

        public ResumableUploader(bool useHttps, ChunkUnit chunkUnit)
        {
            chunk = (long)chunkUnit * 1024;
        }

        // recordFile keeps the bytes already uploaded, so that a new try goes on from there.
        public HttpResult UploadFile(string localFile, string key, string token, string recordFile, int maxTry, UploadProgressHandler progress, UploadController controller)
        {
            JObject policy = Auth.Policy(token);
            if (policy == null)
            {
                return HttpResult.Error(401, "expired token");
            }
            string bucket = policy["scope"].ToString().Split(':')[0];
            if (!File.Exists(localFile))
            {
                return HttpResult.Error(614, "file not found");
            }
            long start = recordFile != null && File.Exists(recordFile) ? long.Parse(File.ReadAllText(recordFile)) : 0;
            for (int tries = 1; ; tries++)
            {
                try
                {
                    using (FileStream source = File.OpenRead(localFile))
                    {
                        Bucket.Write(source, bucket, key, chunk, (done, total) =>
                        {
                            start = done;
                            if (recordFile != null)
                            {
                                File.WriteAllText(recordFile, done.ToString());
                            }
                            progress?.Invoke(done, total);
                        }, start, () => controller != null && controller() == UPTS.Suspended);
                    }
                    break;
                }
                catch (IOException e)
                {
                    if (tries >= maxTry)
                    {
                        return HttpResult.Error(599, e.Message);
                    }
                }
            }
            if (recordFile != null)
            {
                File.Delete(recordFile);
            }
            return HttpResult.Done(bucket, key);
        }
    }
}

namespace Qiniu.RS
{
    public class BucketManager
    {
        public BucketManager(Mac mac)
        {
        }

        public HttpResult Delete(string bucket, string key)
        {
            return Bucket.Delete(bucket, key) ? new HttpResult { Code = 200, Text = "" } : HttpResult.Error(612, "no such file or directory");
        }

        // Downloads the URL into the bucket.
        public HttpResult Fetch(string url, string bucket, string key)
        {
            try
            {
                using (WebClient client = new WebClient())
                using (Stream source = new MemoryStream(client.DownloadData(url)))
                {
                    Bucket.Write(source, bucket, key, source.Length, null);
                }
                return HttpResult.Done(bucket, key);
            }
            catch (WebException e)
            {
                return HttpResult.Error(478, e.Message);
            }
        }
    }
}
