// Stand-in for the cloud storage behind the Aliyun.OSS, COSXML and Qiniu SDKs: each bucket is a folder
// under WELTEREL_CLOUD (by default %TEMP%\welterel_cloud), which stubs/server also serves over HTTP.
using System;
using System.IO;
using System.Security.Cryptography;

namespace CloudSdk
{
    internal static class Bucket
    {
        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("WELTEREL_CLOUD");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "welterel_cloud") : root;
            }
        }

        public static string Folder(string bucket)
        {
            if (string.IsNullOrEmpty(bucket) || bucket.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("invalid bucket name: " + bucket);
            }
            return Directory.CreateDirectory(Path.Combine(Root, bucket)).FullName;
        }

        public static string ObjectPath(string bucket, string key)
        {
            string folder = Folder(bucket);
            string path = Path.GetFullPath(Path.Combine(folder, key));
            if (!path.StartsWith(folder + Path.DirectorySeparatorChar))
            {
                throw new ArgumentException("invalid object key: " + key);
            }
            return path;
        }

        // Copies the source into the object from offset start on, in chunks, reporting (done, total) after each.
        public static void Write(Stream source, string bucket, string key, long chunk, Action<long, long> progress, long start = 0, Func<bool> paused = null)
        {
            string path = ObjectPath(bucket, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            long total = source.Length;
            source.Position = start;
            using (FileStream target = new FileStream(path, start > 0 ? FileMode.OpenOrCreate : FileMode.Create))
            {
                target.SetLength(start);
                target.Position = start;
                byte[] buffer = new byte[Math.Max(1, Math.Min(chunk, 1024 * 1024))];
                long done = start;
                do
                {
                    while (paused != null && paused())
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    long end = Math.Min(total, done + chunk);
                    while (done < end)
                    {
                        int n = source.Read(buffer, 0, (int)Math.Min(buffer.Length, end - done));
                        if (n == 0)
                        {
                            throw new IOException("the source ended early");
                        }
                        target.Write(buffer, 0, n);
                        done += n;
                    }
                    target.Flush();
                    progress?.Invoke(done, total);
                } while (done < total);
            }
        }

        public static bool Delete(string bucket, string key)
        {
            string path = ObjectPath(bucket, key);
            if (!File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }

        public static string Hash(string bucket, string key)
        {
            using (SHA1 sha1 = SHA1.Create())
            using (FileStream stream = File.OpenRead(ObjectPath(bucket, key)))
            {
                return BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", "").ToLower();
            }
        }
    }
}
