// Stand-in for the Aliyun.OSS SDK (no registry here serves it): objects go to the bucket folders of
// CloudSdk.Bucket; only the members Welterel's Lib/Cloud.cs calls.
using System;
using System.IO;
using Aliyun.OSS.Common;
using CloudSdk;

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public string ErrorCode { get; }
        public string RequestId { get; } = Guid.NewGuid().ToString("N");
        public string HostId { get; } = "localhost";

        public OssException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}

namespace Aliyun.OSS
{
    public class StreamTransferProgressArgs : EventArgs
    {
        public long TransferredBytes { get; }
        public long TotalBytes { get; }

        public StreamTransferProgressArgs(long transferredBytes, long totalBytes)
        {
            TransferredBytes = transferredBytes;
            TotalBytes = totalBytes;
        }
    }

    public class PutObjectRequest
    {
        public string BucketName { get; }
        public string Key { get; }
        public Stream Content { get; }
        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        public PutObjectRequest(string bucketName, string key, Stream content)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
        }

        internal void Report(long done, long total)
        {
            StreamTransferProgress?.Invoke(this, new StreamTransferProgressArgs(done, total));
        }
    }

    public class UploadObjectRequest
    {
        public string BucketName { get; }
        public string Key { get; }
        public string UploadFile { get; }
        public long? PartSize { get; set; }
        public int ParallelThreadCount { get; set; }
        public string CheckpointDir { get; set; }
        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        public UploadObjectRequest(string bucketName, string key, string uploadFile)
        {
            BucketName = bucketName;
            Key = key;
            UploadFile = uploadFile;
        }

        internal void Report(long done, long total)
        {
            StreamTransferProgress?.Invoke(this, new StreamTransferProgressArgs(done, total));
        }
    }

    public class OssClient
    {
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
        }

        public void PutObject(PutObjectRequest request)
        {
            Run(() => Bucket.Write(request.Content, request.BucketName, request.Key, 256 * 1024, request.Report));
        }

        // Uploads in parts of PartSize; a checkpoint file in CheckpointDir lets a new try go on from the last part.
        public void ResumableUploadObject(UploadObjectRequest request)
        {
            if (!File.Exists(request.UploadFile))
            {
                throw new OssException("FileNotFound", "file not found: " + request.UploadFile);
            }
            string checkpoint = request.CheckpointDir == null ? null : Path.Combine(request.CheckpointDir, request.BucketName + "_" + Path.GetFileName(request.Key) + ".ucp");
            long start = checkpoint != null && File.Exists(checkpoint) ? long.Parse(File.ReadAllText(checkpoint)) : 0;
            using (FileStream source = File.OpenRead(request.UploadFile))
            {
                Run(() => Bucket.Write(source, request.BucketName, request.Key, request.PartSize ?? 8 * 1024 * 1024, (done, total) =>
                {
                    if (checkpoint != null)
                    {
                        File.WriteAllText(checkpoint, done.ToString());
                    }
                    request.Report(done, total);
                }, start));
            }
            if (checkpoint != null)
            {
                File.Delete(checkpoint);
            }
        }

        public void DeleteObject(string bucketName, string key)
        {
            Run(() => Bucket.Delete(bucketName, key));
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (ArgumentException e)
            {
                throw new OssException("InvalidArgument", e.Message);
            }
        }
    }
}
