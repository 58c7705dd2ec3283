// Stand-in for Tencent COS's COSXML SDK (no registry here serves it): objects go to the bucket folders
// of CloudSdk.Bucket; only the members Welterel's Lib/Cloud.cs calls.
using System;
using System.IO;
using CloudSdk;
using COSXML.Auth;
using COSXML.Callback;
using COSXML.CosException;
using COSXML.Model.Object;

namespace COSXML
{
    public class CosXmlConfig
    {
        public class Builder
        {
            public Builder SetConnectionTimeoutMs(int ms) { return this; }
            public Builder SetReadWriteTimeoutMs(int ms) { return this; }
            public Builder IsHttps(bool https) { return this; }
            public Builder SetAppid(string appid) { return this; }
            public Builder SetRegion(string region) { return this; }
            public CosXmlConfig Build() { return new CosXmlConfig(); }
        }
    }

    public class CosXmlServer
    {
        public CosXmlServer(CosXmlConfig config, QCloudCredentialProvider provider)
        {
        }

        public PutObjectResult PutObject(PutObjectRequest request)
        {
            if (!File.Exists(request.SrcPath))
            {
                throw new CosClientException("file not found: " + request.SrcPath);
            }
            try
            {
                using (FileStream source = File.OpenRead(request.SrcPath))
                {
                    Bucket.Write(source, request.Bucket, request.Key, 1024 * 1024, (done, total) => request.Progress?.Invoke(done, total));
                }
                return new PutObjectResult { httpCode = 200, eTag = "\"" + Bucket.Hash(request.Bucket, request.Key) + "\"" };
            }
            catch (ArgumentException e)
            {
                throw new CosServerException(400, e.Message);
            }
        }

        public DeleteObjectResult DeleteObject(DeleteObjectRequest request)
        {
            try
            {
                return new DeleteObjectResult { httpCode = Bucket.Delete(request.Bucket, request.Key) ? 204 : 404 };
            }
            catch (ArgumentException e)
            {
                throw new CosServerException(400, e.Message);
            }
        }
    }
}

namespace COSXML.Auth
{
    public class QCloudCredentialProvider
    {
    }

    public class DefaultQCloudCredentialProvider : QCloudCredentialProvider
    {
        public DefaultQCloudCredentialProvider(string secretId, string secretKey, long durationSecond)
        {
        }
    }
}

namespace COSXML.Callback
{
    public delegate void OnProgressCallback(long completed, long total);
}

namespace COSXML.CosException
{
    public class CosClientException : Exception
    {
        public CosClientException(string message) : base(message)
        {
        }
    }

    public class CosServerException : Exception
    {
        public int statusCode;

        public CosServerException(int statusCode, string message) : base(message)
        {
            this.statusCode = statusCode;
        }

        public string GetInfo()
        {
            return "statusCode:" + statusCode + " message:" + Message;
        }
    }
}

namespace COSXML.Utils
{
    public enum TimeUnit { SECONDS, MILLISECONDS }

    public class TimeUtils
    {
        public static long GetCurrentTime(TimeUnit unit)
        {
            long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return unit == TimeUnit.SECONDS ? ms / 1000 : ms;
        }
    }
}

namespace COSXML.Model.Object
{
    public class PutObjectRequest
    {
        public string Bucket { get; }
        public string Key { get; }
        public string SrcPath { get; }
        internal OnProgressCallback Progress;

        public PutObjectRequest(string bucket, string key, string srcPath)
        {
            Bucket = bucket;
            Key = key;
            SrcPath = srcPath;
        }

        public void SetSign(long signStartTime, long durationSecond)
        {
        }

        public void SetCosProgressCallback(OnProgressCallback callback)
        {
            Progress = callback;
        }
    }

    public class PutObjectResult
    {
        public int httpCode;
        public string eTag;
    }

    public class DeleteObjectRequest
    {
        public string Bucket { get; }
        public string Key { get; }

        public DeleteObjectRequest(string bucket, string key)
        {
            Bucket = bucket;
            Key = key;
        }

        public void SetSign(long signStartTime, long durationSecond)
        {
        }
    }

    public class DeleteObjectResult
    {
        public int httpCode;

        public string GetResultInfo()
        {
            return "httpCode:" + httpCode;
        }
    }
}
