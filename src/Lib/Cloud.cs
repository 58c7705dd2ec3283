/*
 * Uploads local files to, and deletes them from, one of several storage back ends (Qiniu, Aliyun
 * OSS, Tencent COS or an FTP server), reading credentials, bucket and link prefix from the shared
 * Data.server and Data.CloudInfo settings. Each upload method calls its SDK synchronously and
 * reports progress through MainWindow.form_main.Status_Text from the SDK's progress callback. On
 * success it builds a Customer row wrapping a Data.cloud_file, adds it to custdata on the UI
 * dispatcher, shows the grid, and then calls PushCloud to post the file record to the application
 * server. Deletes only touch the remote object and report status.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using COSXML;
using COSXML.Auth;
using COSXML.CosException;
using COSXML.Model.Object;
using COSXML.Utils;
using FluentFTP;
using Welterel;
using static Welterel.Pages.save;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qiniu.Common;
using Qiniu.Http;
using Qiniu.IO;
using Qiniu.IO.Model;
using Qiniu.RS;
using Qiniu.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Lib
{
    /// <summary>
    /// Stateless apart from the paused flag; every method builds its own SDK client per call from
    /// the current settings, so changed settings take effect on the next call.
    /// </summary>
    internal class Cloud
    {
        /// <summary>
        /// Read by uploadControl on each check from the Qiniu resumable uploader; while true, the
        /// uploader is told to suspend rather than continue sending chunks.
        /// </summary>
        private static bool paused;

        //七牛上传文件
        public static void postQiniu(string bucket, string key, string localfile)
        {
            // A missing local file is skipped silently: no status text is shown and nothing is
            // uploaded.
            if (System.IO.File.Exists(localfile))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(localfile);
                // Sets the Qiniu SDK's zone configuration for the target bucket before either
                // upload path runs, so both the small and big upload managers use the same zone.
                Config.AutoZone(Data.server.CLOUD_ACCESS_KEY,bucket, true);
                // The threshold is 1024*1024*8 = 8,388,608 bytes; a file of exactly that size or
                // larger takes the resumable path, e.g. a 5 MB file goes to QN_UploadsmallFile and
                // a 20 MB file to QN_UploadBigFile.
                if (fileInfo.Length < 1024 * 1024 * 8)//小于8M
                {
                    Console.WriteLine("普通上传:");
                    QN_UploadsmallFile(bucket, key, localfile);
                }
                else
                {
                    Console.WriteLine("大文件上传:");
                    QN_UploadBigFile(bucket, key, localfile);
                }
            }
        }

        //七牛删除文件
        public static void delQiniu(string key)
        {
            // Zone and bucket both come from Data.server here, unlike postQiniu which receives the
            // bucket from its caller.
            Config.AutoZone(Data.server.CLOUD_ACCESS_KEY, Data.server.CLOUD_Bucket, true);

            Mac mac = new Mac(Data.server.CLOUD_ACCESS_KEY, Data.server.CLOUD_SECRET_KEY);
            BucketManager bucket = new BucketManager(mac);
            HttpResult result = bucket.Delete(Data.server.CLOUD_Bucket, key);
            Console.WriteLine("delete error: " + result.ToString());
            // Only HTTP 200 counts as a successful delete; any other code, including a missing
            // key, is shown in orange with the code appended.
            if (result.Code != 200)
            {
                MainWindow.form_main.Status_Text("云端删除失败,代码:" + result.Code, Colors.Orange);
                Console.WriteLine("delete error: " + result.ToString());
            }else{
                MainWindow.form_main.Status_Text("云端删除成功", Colors.Green);
            }
        }

        //七牛上传方法
        public static void QN_UploadsmallFile(string bucket,string key,string localfile)
        {
            try
            {
                Mac mac = new Mac(Data.server.CLOUD_ACCESS_KEY, Data.server.CLOUD_SECRET_KEY);
                PutPolicy putPolicy = new PutPolicy();
                putPolicy.Scope = bucket;
                // The upload token signed below is only valid for 3600 seconds from now, so the
                // whole upload must start within that window.
                putPolicy.SetExpires(3600);

                // Leaving DeleteAfterDays null keeps it out of the policy JSON, so no lifecycle
                // expiry is attached to the stored object.
                putPolicy.DeleteAfterDays = null;//不自动删除
                string jstr = putPolicy.ToJsonString();
                // The token is the JSON policy signed with the access and secret key pair held by
                // mac; the upload is rejected if the policy scope does not match the bucket.
                string token = Auth.CreateUploadToken(mac, jstr);

                // A new manager is built per call, so the progress handler set on it below applies
                // only to this upload.
                UploadManager um = new UploadManager(1024 * 1024 * 10, false);
                // Percent is uploaded/total*100 formatted to two decimals, e.g. 3,145,728 of
                // 6,291,456 bytes gives "50.00"; the handler runs on whatever thread the SDK
                // reports from and calls Status_Text directly.
                UploadProgressHandler handler = (long uploadedbytes, long totalbytes) =>
                {
                    double percent = (double)uploadedbytes / (double)totalbytes * 100;
                    string rs = percent.ToString("f2");
                    MainWindow.form_main.Status_Text("上传中：" + rs + "%", Colors.Orange);
                    Console.WriteLine(uploadedbytes.ToString() + "====" + totalbytes.ToString() + "====" + rs + "%");
                };
                um.SetUploadProgressHandler(handler);
                // Blocks until the upload finishes or fails; the returned HttpResult carries the
                // service's JSON reply in Text.
                HttpResult res = um.UploadFile(localfile, key, token);
                Console.WriteLine(res.Text);
                if (res.Code == 200)
                {
                    MainWindow.form_main.Status_Text("上传完成", Colors.Green);
                    // The service reply is expected to contain "key" and "hash" fields; if either
                    // is missing the indexer returns null, ToString throws, and the catch below
                    // reports a client error even though the file is already stored.
                    JObject jObjRes = (JObject)JsonConvert.DeserializeObject(res.Text);

                    //发送插入cloud
                    string t = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    // cu carries the file details and cus is the row shown in the grid; both take
                    // the same hash, name, size and type so the grid row and its info stay in
                    // step.
                    var cus = new Customer();
                    var cu = new Data.cloud_file();
                    cu.file = jObjRes["key"].ToString();
                    cu.full = localfile;
                    cu.hash = jObjRes["hash"].ToString();
                    cu.types = Data.server.cloud_name;
                    System.IO.FileInfo f = new System.IO.FileInfo(localfile);
                    cu.size = Tool.GetFileSize(f.Length);
                    cus.hash = cu.hash;
                    cus.filename = cu.file;
                    cus.size = cu.size;
                    cus.info = cu;
                    cus.types = Data.server.cloud_name;
                    cus.update = t;
                    // custdata is bound to the UI, so the add is marshalled onto form_main's
                    // dispatcher; Invoke waits for it to run before continuing.
                    form_main.Dispatcher.Invoke(delegate
                    {
                        custdata.Add(cus);
                    });
                    // Hides the empty-list placeholder and shows the grid DG1 now that at least
                    // one row exists.
                    form_main.Dispatcher.Invoke(delegate
                    {
                        form_main.null_image.Visibility = Visibility.Hidden;
                        form_main.DG1.Visibility = Visibility.Visible;
                    });
                    PushCloud(cu.file, Data.server.CLOUD_LINK + "/" + cu.file, cus.size, "七牛云", localfile);
                }
            }
            catch (Exception e)
            {
                // Any failure, including token creation, network errors or reply parsing, ends
                // here and is reported only as a generic Qiniu client error.
                Console.WriteLine(e.Message);
                MainWindow.form_main.Status_Text("七牛云:客户端异常", Colors.Orange);
            }
        }

        /// <summary>
        /// 上传大文件
        /// </summary>
        /// <param name="bucket"></param>
        /// <param name="key">上传后的文件名称</param>
        /// <param name="localfile">本地文件路径</param>
        public static void QN_UploadBigFile(string bucket, string key,string localfile)
        {
            try
            {
                Mac mac = new Mac(Data.server.CLOUD_ACCESS_KEY, Data.server.CLOUD_SECRET_KEY);
                PutPolicy putPolicy = new PutPolicy();
                putPolicy.Scope = bucket;
                putPolicy.SetExpires(3600);
                string token = Auth.CreateUploadToken(mac, putPolicy.ToJsonString());

                // Resume records live in a Temp folder under the application base directory,
                // created on first use.
                string tempDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Temp";//为记录上传进度文件所在的文件夹
                //判断临时文件夹是否存在
                if (!System.IO.Directory.Exists(tempDir))
                {
                    System.IO.Directory.CreateDirectory(tempDir);
                }
                // One record file per remote key, so re-uploading the same key after an
                // interruption can pick up where the record left off; a key containing path
                // separators maps to a subfolder path under Temp.
                string recordKey = tempDir + "\\" + key;
                // Chunks are sent in 2048 KB units.
                ResumableUploader target = new ResumableUploader(false, ChunkUnit.U2048K);

                // Passed to UploadFile as the number of times the uploader may reset its progress
                // before giving up.
                int RESTART_UPLOAD_COUNT = 10;//进度重置次数
                UploadProgressHandler onProgress = (long uploadedbytes, long totalbytes) =>
                {
                    double percent = (double)uploadedbytes / (double)totalbytes * 100;
                    string rs = percent.ToString("f2");
                    MainWindow.form_main.Status_Text("上传中：" + rs + "%", Colors.Orange);
                    Console.WriteLine(uploadedbytes.ToString() + "====" + totalbytes.ToString() + "====" + percent.ToString() + "%");
                };

                // The controller is polled by the uploader; its answer comes from uploadControl
                // and the static paused flag.
                UploadController controller = new UploadController(uploadControl);
                // Blocks until done; progress is reported through onProgress, and the resume
                // record at recordKey is passed so an earlier partial upload can continue.
                HttpResult result = target.UploadFile(localfile, key, token, recordKey, RESTART_UPLOAD_COUNT, onProgress, controller);
                Console.WriteLine(result);
                if (result.Code == 200)
                {
                    MainWindow.form_main.Status_Text("上传完成", Colors.Green);
                    // Same reply parsing as the small-file path: "key" and "hash" are read from
                    // the JSON body, and a missing field throws into the catch below.
                    JObject jObjRes = (JObject)JsonConvert.DeserializeObject(result.Text);

                    //发送插入cloud
                    string t = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    var cus = new Customer();
                    var cu = new Data.cloud_file();
                    cu.file = jObjRes["key"].ToString();
                    cu.full = localfile;
                    cu.hash = jObjRes["hash"].ToString();
                    cu.types = Data.server.cloud_name;
                    System.IO.FileInfo f = new System.IO.FileInfo(localfile);
                    cu.size = Tool.GetFileSize(f.Length);
                    cus.hash = cu.hash;
                    cus.filename = cu.file;
                    cus.size = cu.size;
                    cus.info = cu;
                    cus.types = Data.server.cloud_name;
                    cus.update = t;
                    form_main.Dispatcher.Invoke(delegate
                    {
                        custdata.Add(cus);
                    });
                    form_main.Dispatcher.Invoke(delegate
                    {
                        form_main.null_image.Visibility = Visibility.Hidden;
                        form_main.DG1.Visibility = Visibility.Visible;
                    });

                    PushCloud(cu.file, Data.server.CLOUD_LINK + "/" + cu.file, cus.size, "七牛云", localfile);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                MainWindow.form_main.Status_Text("七牛云:客户端异常", Colors.Orange);
            }
        }
        /// <summary>
        /// Returns Suspended while paused is true and Activated otherwise; no other state is
        /// consulted.
        /// </summary>
        private static UPTS uploadControl()
        {
            if (paused)
            {
                return UPTS.Suspended;
            }
            else
            {
                return UPTS.Activated;
            }
        }
        /// <summary>
        /// 阿里云上传文件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="localfile"></param>
        public static void postAliyun(string key, string localfile)
        {
            // Same rule as postQiniu: a missing local file does nothing, and the 8,388,608-byte
            // threshold picks simple or resumable upload.
            if (System.IO.File.Exists(localfile))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(localfile);
                if (fileInfo.Length < 1024 * 1024 * 8)//小于8M
                {
                    Console.WriteLine("普通上传:");
                    Al_UploadsmallFile(key, localfile);
                }
                else
                {
                    Console.WriteLine("大文件上传:");
                    Al_UploadBigFile(key, localfile);
                }
            }
        }
        /// <summary>
        /// 阿里云小文件上传
        /// </summary>
        /// <param name="key">上传后的文件名称</param>
        /// <param name="localfile">本地文件路径</param>
        public static void Al_UploadsmallFile(string key, string localfile)
        {
            string endpoint = Data.CloudInfo.aliyun_EndPoint;
            string accessKeyId = Data.server.CLOUD_ACCESS_KEY;
            string accessKeySecret = Data.server.CLOUD_SECRET_KEY;
            string bucketName = Data.server.CLOUD_Bucket;

            // Uses the shared CLOUD access and secret keys with the endpoint from Data.CloudInfo;
            // the bucket is always Data.server.CLOUD_Bucket.
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);
            try
            {
                // FileMode.Open throws if the file has vanished since the size check; the using
                // block closes the stream once PutObject returns or throws.
                using (var fs = System.IO.File.Open(localfile, System.IO.FileMode.Open))
                {
                    // 上传增加进度条。
                    var putObjectRequest = new Aliyun.OSS.PutObjectRequest(bucketName, key, fs);
                    // The progress handler only records what to do at 100 percent; the bookkeeping
                    // runs after PutObject returns, so it is skipped when the upload throws.
                    Action done = null;
                    putObjectRequest.StreamTransferProgress += (sender, args) =>
                    {
                        // The product and division are done in long integer arithmetic before the
                        // result becomes a double, so the value is a truncated whole percent, e.g.
                        // 999 of 1,000 bytes gives 99, not 99.9, and 100 is reached only when
                        // every byte is sent.
                        double fp = args.TransferredBytes * 100 / args.TotalBytes;
                        if (fp == 100)
                        {
                            // If the callback reports 100 more than once, done is just reassigned
                            // to an equivalent delegate and still runs once below.
                            done = delegate
                            {
                                MainWindow.form_main.Status_Text("上传完成", Colors.Green);
                                var cus = new Customer();
                                var cu = new Data.cloud_file();
                                cu.file = key;
                                cu.full = localfile;
                                // OSS supplies no hash here, so the row's hash is filled from
                                // Function.getStr(false, 8) instead of a value from the service.
                                cu.hash = Function.getStr(false, 8);
                                cu.types = Data.server.cloud_name;
                                System.IO.FileInfo f = new System.IO.FileInfo(localfile);
                                cu.size = Tool.GetFileSize(f.Length);
                                cus.hash = cu.hash;
                                cus.filename = cu.file;
                                cus.size = cu.size;
                                cus.info = cu;
                                cus.types = Data.server.cloud_name;
                                cus.update = DateTime.Now.ToString("yyyy-MM-dd HH:mm"); ;
                                form_main.Dispatcher.Invoke(delegate
                                {
                                    custdata.Add(cus);
                                });
                                form_main.Dispatcher.Invoke(delegate
                                {
                                    form_main.null_image.Visibility = Visibility.Hidden;
                                    form_main.DG1.Visibility = Visibility.Visible;
                                });
                                PushCloud(cu.file, Data.server.CLOUD_LINK + "/" + cu.file, cus.size, "阿里云", localfile);
                            };


                        }
                        else
                        {
                            // While under 100 the status shows the whole-number percent with two
                            // decimals, e.g. "99.00".
                            MainWindow.form_main.Status_Text("上传中：" + fp.ToString("f2") + "%", Colors.Orange);
                        }
                        Console.WriteLine("ProgressCallback - Progress: {0}%, TotalBytes:{1}, TransferredBytes:{2} ", fp, args.TotalBytes, args.TransferredBytes);
                    };
                    client.PutObject(putObjectRequest);
                    // Runs the deferred bookkeeping on this thread after a successful PutObject,
                    // which adds the row and calls PushCloud with "阿里云" as the source.
                    done?.Invoke();


                }
                Console.WriteLine("Put object:{0} succeeded", key);
            }
            catch (OssException ex)
            {
                // OSS service errors carry an error code, request ID and host ID, which are logged
                // before showing a generic Aliyun client error.
                Console.WriteLine("Failed with error code: {0}; Error info: {1}. \nRequestID: {2}\tHostID: {3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
                MainWindow.form_main.Status_Text("阿里云:客户端异常", Colors.Orange);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed with error info: {0}", ex.Message);
                MainWindow.form_main.Status_Text("阿里云:客户端异常", Colors.Orange);
            }
        }
        /// <summary>
        /// 阿里云大文件上传
        /// </summary>
        /// <param name="key">上传后的文件名称</param>
        /// <param name="localfile">整个路径</param>
        public static void Al_UploadBigFile(string key, string localfile)
        {
            string endpoint = Data.CloudInfo.aliyun_EndPoint;
            string accessKeyId = Data.server.CLOUD_ACCESS_KEY;
            string accessKeySecret = Data.server.CLOUD_SECRET_KEY;
            string bucketName = Data.server.CLOUD_Bucket;

            // The same Temp folder as the Qiniu resumable path stores the OSS checkpoint files
            // that let an interrupted upload resume.
            string tempDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Temp";//可建用于临时存储checkpoint的本地目录  
            //判断临时文件夹是否存在
            if (!System.IO.Directory.Exists(tempDir))
            {
                System.IO.Directory.CreateDirectory(tempDir);
            }
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);
            try
            {
                // 设置单次上传的大小。
                var partSize = 1024 * 1024 * 8;//8M

                Action done = null;
                // Parts are partSize = 8,388,608 bytes sent by three threads in parallel, e.g. a
                // 20 MB file splits into three parts: two of 8 MB and one of about 4 MB.
                var uploadObjectRequest = new UploadObjectRequest(bucketName, key, localfile)
                {
                    PartSize = partSize,
                    ParallelThreadCount = 3,
                    CheckpointDir = tempDir,
                };

                // With three upload threads the progress events can arrive on several threads;
                // done is only assigned here and read after ResumableUploadObject returns.
                uploadObjectRequest.StreamTransferProgress += (sender, args) =>
                {
                    // Uses 100.0 so the percentage keeps fractions, e.g. 4,194,304 of 8,388,608
                    // bytes gives 50.0; it equals 100 only once transferred equals total.
                    double fp = args.TransferredBytes * 100.0 / args.TotalBytes;
                    if (fp == 100)
                    {
                        done = delegate
                        {
                            MainWindow.form_main.Status_Text("上传完成", Colors.Green);
                            var cus = new Customer();
                            var cu = new Data.cloud_file();
                            cu.file = key;
                            cu.full = localfile;
                            cu.hash = Function.getStr(false, 8);
                            cu.types = Data.server.cloud_name;
                            System.IO.FileInfo f = new System.IO.FileInfo(localfile);
                            cu.size = Tool.GetFileSize(f.Length);
                            cus.hash = cu.hash;
                            cus.filename = cu.file;
                            cus.size = cu.size;
                            cus.info = cu;
                            cus.types = Data.server.cloud_name;
                            cus.update = DateTime.Now.ToString("yyyy-MM-dd HH:mm"); ;
                            form_main.Dispatcher.Invoke(delegate
                            {
                                custdata.Add(cus);
                            });
                            form_main.Dispatcher.Invoke(delegate
                            {
                                form_main.null_image.Visibility = Visibility.Hidden;
                                form_main.DG1.Visibility = Visibility.Visible;
                            });
                            PushCloud(cu.file, Data.server.CLOUD_LINK + "/" + cu.file, cus.size, "阿里云", localfile);
                        };


                    }
                    else
                    {
                        MainWindow.form_main.Status_Text("上传中：" + fp.ToString("f2") + "%", Colors.Orange);
                    }
                    Console.WriteLine("ProgressCallback - Progress: {0}%, TotalBytes:{1}, TransferredBytes:{2} ", fp, args.TotalBytes, args.TransferredBytes);
                };
                client.ResumableUploadObject(uploadObjectRequest);
                // The bookkeeping runs only when the resumable upload returned normally and a 100
                // percent event was seen.
                done?.Invoke();
                Console.WriteLine("Resumable upload object:{0} succeeded", key);
            }
            catch (OssException ex)
            {
                Console.WriteLine("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
                MainWindow.form_main.Status_Text("阿里云:客户端异常", Colors.Orange);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed with error info: {0}", ex.Message);
                MainWindow.form_main.Status_Text("阿里云:客户端异常", Colors.Orange);
            }
        }
        /// <summary>
        /// 阿里云删除文件
        /// </summary>
        /// <param name="key"></param>
        public static void delAliyun(string key)
        {
            // Deletion signs with Data.CloudInfo.aliyun_ak and aliyun_sk, not the CLOUD keys used
            // by the upload methods, while the bucket is still Data.server.CLOUD_Bucket.
            var client = new OssClient(Data.CloudInfo.aliyun_EndPoint, Data.CloudInfo.aliyun_ak, Data.CloudInfo.aliyun_sk);

            try
            {
                // Success is assumed when DeleteObject returns without throwing; every exception
                // is reported as a failed delete.
                client.DeleteObject(Data.server.CLOUD_Bucket, key);
                Console.WriteLine("Delete object succeeded");
                MainWindow.form_main.Status_Text("云端删除成功", Colors.Green);
            }
            catch (Exception ex)
            {
                MainWindow.form_main.Status_Text("云端删除失败", Colors.Orange);
                Console.WriteLine("Delete object failed. {0}", ex.Message);
            }
        }

        /// <summary>
        /// 腾讯云上传文件方法
        /// </summary>
        /// <param name="key">上传文件名称</param>
        /// <param name="localfile">本地文件路径</param>
        public static void postTencent(string key, string localfile)
        {
            // Client settings: 60-second connect timeout, 40-second read/write timeout, HTTPS, and
            // the app id and region from Data.CloudInfo.
            CosXmlConfig config = new CosXmlConfig.Builder()
               .SetConnectionTimeoutMs(60000)  //设置连接超时时间，单位毫秒，默认45000ms
               .SetReadWriteTimeoutMs(40000)  //设置socket读写超时时间，默认45000ms
               .IsHttps(true)  //设置默认 HTTPS 请求
               .SetAppid(Data.CloudInfo.ten_appid) //设置腾讯云账户的账户标识 APPID
               .SetRegion(Data.CloudInfo.ten_region)  //设置一个默认的存储桶地域
               .Build();  //创建 CosXmlConfig 对象

            string secretId = Data.server.CLOUD_ACCESS_KEY; //"云 API 密钥 SecretId";
            string secretKey = Data.server.CLOUD_SECRET_KEY; //"云 API 密钥 SecretKey";
            // Credentials built from this provider sign requests that stay valid for 1200 seconds.
            long durationSecond = 1200;  //每次请求签名有效时长，单位为秒
            QCloudCredentialProvider qCloudCredentialProvider = new
                DefaultQCloudCredentialProvider(secretId, secretKey, durationSecond);

            var cosXml = new CosXmlServer(config, qCloudCredentialProvider);
            try
            {
                // The request reads the local file path itself, so the whole file goes up in a
                // single put whatever its size; no size split is made here as it is for Qiniu and
                // OSS.
                var putObjectRequest = new COSXML.Model.Object.PutObjectRequest(Data.server.CLOUD_Bucket, key, localfile);
                Action done = null;
                // The request signature starts at the current time and stays valid for 1600
                // seconds.
                putObjectRequest.SetSign(TimeUtils.GetCurrentTime(TimeUnit.SECONDS), 1600);//1600代表1600秒

                //设置进度回调
                putObjectRequest.SetCosProgressCallback(delegate (long completed, long total)
                {
                    // Multiplies before converting to double, keeping the fraction, e.g. 512 of
                    // 2,048 bytes gives 25.0; only a complete transfer yields exactly 100.
                    double percent = (double)(completed * 100) / total;
                    if (percent == 100)
                    {
                        done = delegate
                        {
                            MainWindow.form_main.Status_Text("上传完成", Colors.Green);
                            var cus = new Customer();
                            var cu = new Data.cloud_file();
                            cu.file = key;
                            cu.full = localfile;
                            cu.hash = Function.getStr(false, 8);
                            cu.types = Data.server.cloud_name;
                            System.IO.FileInfo f = new System.IO.FileInfo(localfile);
                            cu.size = Tool.GetFileSize(f.Length);
                            cus.hash = cu.hash;
                            cus.filename = cu.file;
                            cus.size = cu.size;
                            cus.info = cu;
                            cus.types = Data.server.cloud_name;
                            cus.update = DateTime.Now.ToString("yyyy-MM-dd HH:mm"); ;
                            form_main.Dispatcher.Invoke(delegate
                            {
                                custdata.Add(cus);
                            });
                            form_main.Dispatcher.Invoke(delegate
                            {
                                form_main.null_image.Visibility = Visibility.Hidden;
                                form_main.DG1.Visibility = Visibility.Visible;
                            });
                            PushCloud(cu.file, Data.server.CLOUD_LINK + "/" + cu.file, cus.size, "腾讯云", localfile);
                        };


                    }
                    else
                    {
                        MainWindow.form_main.Status_Text("上传中：" + percent.ToString("f2") + "%", Colors.Orange);
                    }
                    // The "##.##" format drops trailing zeros and a leading zero, so 100 prints as
                    // "100" and 0.5 as ".5".
                    Console.WriteLine(string.Format("progress = {0:##.##}%", percent));
                });
                // Blocks until the put completes; CosClientException or CosServerException skip
                // the deferred bookkeeping and go to the handlers below.
                var result = cosXml.PutObject(putObjectRequest);
                done?.Invoke();
                // The ETag from the result is logged; the row's hash still comes from
                // Function.getStr rather than from this value.
                Console.WriteLine(result.eTag);
            }
            catch (CosClientException clientEx)
            {
                //请求失败
                Console.WriteLine("CosClientException: " + clientEx);
                MainWindow.form_main.Status_Text("腾讯云:客户端异常", Colors.Orange);
            }
            catch (CosServerException serverEx)
            {
                // GetInfo carries the service's error details; any other exception type is not
                // caught here and passes to the caller.
                Console.WriteLine("CosServerException: " + serverEx.GetInfo());
                MainWindow.form_main.Status_Text("腾讯云:服务端异常", Colors.Orange);
            }
        }
        /// <summary>
        /// 腾讯云删除文件
        /// </summary>
        /// <param name="key"></param>
        public static void delTencent(string key)
        {
            CosXmlConfig config = new CosXmlConfig.Builder()
                .SetConnectionTimeoutMs(60000)  //设置连接超时时间，单位毫秒，默认45000ms
                .SetReadWriteTimeoutMs(40000)  //设置socket读写超时时间，默认45000ms
                .IsHttps(true)  //设置默认 HTTPS 请求
                .SetAppid(Data.CloudInfo.ten_appid) //设置腾讯云账户的账户标识 APPID
                .SetRegion(Data.CloudInfo.ten_region)  //设置一个默认的存储桶地域
                .Build();  //创建 CosXmlConfig 对象

            string secretId = Data.server.CLOUD_ACCESS_KEY; //"云 API 密钥 SecretId";
            string secretKey = Data.server.CLOUD_SECRET_KEY; //"云 API 密钥 SecretKey";
            long durationSecond = 1200;  //每次请求签名有效时长，单位为秒
            QCloudCredentialProvider qCloudCredentialProvider = new
                DefaultQCloudCredentialProvider(secretId, secretKey, durationSecond);

            var cosXml = new CosXmlServer(config, qCloudCredentialProvider);

            try
            {
                //删除对象
                var deleteObjectRequest = new COSXML.Model.Object.DeleteObjectRequest(Data.server.CLOUD_Bucket, key);
                //设置签名有效时长
                deleteObjectRequest.SetSign(TimeUtils.GetCurrentTime(TimeUnit.SECONDS), 600);
                COSXML.Model.Object.DeleteObjectResult result = cosXml.DeleteObject(deleteObjectRequest);
                // Only HTTP 204 counts as a successful delete; any other returned code is shown in
                // orange with the code.
                if (result.httpCode != 204)
                {
                    MainWindow.form_main.Status_Text("云端删除失败,代码:" + result.httpCode, Colors.Orange);
                    Console.WriteLine("delete error: " + result.httpCode);
                }
                else
                {
                    MainWindow.form_main.Status_Text("云端删除成功", Colors.Green);
                }
                Console.WriteLine(result.GetResultInfo());
            }
            catch (CosClientException clientEx)
            {
                //请求失败
                Console.WriteLine("CosClientException: " + clientEx);
                MainWindow.form_main.Status_Text("腾讯云:客户端异常", Colors.Orange);
            }
            catch (CosServerException serverEx)
            {
                Console.WriteLine("CosServerException: " + serverEx.GetInfo());
                MainWindow.form_main.Status_Text("腾讯云:服务端异常", Colors.Orange);
            }
        }
        //推送云信息
        public static void PushCloud(string filename, string url, string size, string from, string path)
        {
            try
            {
                // "u" carries the current user's id so the server can attach the file record to
                // that user.
                Dictionary<string, string> dicPost = new Dictionary<string, string>();
                dicPost.Add("u", Data.User.userid);
                // The key embeds the name and its extension and the value joins the fields with
                // "|_", e.g. filename "a.txt" with size string s from "FTP" at path "C:\a.txt"
                // gives key "files[a.txt|_ .txt]" and value url + "|_" + s + "|_FTP|_C:\a.txt";
                // the key has a space after "|_" and the value does not.
                dicPost.Add("files[" + filename + "|_ " + System.IO.Path.GetExtension(filename) + "]", url + "|_" + size + "|_" + from + "|_" + path);
                Console.WriteLine("提交到服务器");
                // Posts to the server's index/saveCloud route under Data.server.host; any
                // exception is logged and shown without being rethrown, so the caller cannot tell
                // whether the record was saved.
                Tool.Post(Data.server.host + "index/saveCloud", dicPost);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                MainWindow.form_main.Status_Text("推送分享信息异常", Colors.Orange);
            }
        }
        //FTP上传
        public static void postFtp(string key, string localfile)
        {
            try
            {
                // Port 21 is used unless f_host carries an explicit port after a colon.
                int port = 21;
                string host = Data.CloudInfo.f_host;//域名

                // "host:2121" splits into host "host" and port 2121; a non-numeric port makes
                // int.Parse throw FormatException, which the FtpException handler below does not
                // catch.
                if (Data.CloudInfo.f_host.Contains(":"))
                {
                    var arrHost = Data.CloudInfo.f_host.Split(new Char[] { ':' });
                    port = int.Parse(arrHost[1]);
                    host = arrHost[0];
                }
                Console.WriteLine(host + "===" + port);

                using (var client = new FtpClient(host, port, Data.CloudInfo.f_user, Data.CloudInfo.f_password))
                {
                    // Binary mode keeps the bytes unchanged, so line endings in text files are not
                    // rewritten during transfer.
                    client.UploadDataType = FtpDataType.Binary;//二进制形式上传
                    // Active mode is chosen only when f_isport is the string "1"; otherwise the
                    // client's default data connection type is kept.
                    if (Data.CloudInfo.f_isport == "1")//主动模式
                    {
                        client.DataConnectionType = FtpDataConnectionType.PORT;
                    }
                    try
                    {
                        // A connection failure is caught here and only a message containing the
                        // unknown-host text gets a status line; execution then continues to
                        // UploadFile.
                        client.Connect();
                    }
                    catch (Exception e)
                    {
                        if (e.Message.Contains("不知道这样的主机"))
                        {
                            MainWindow.form_main.Status_Text("FTP:连接主机失败", Colors.Orange);
                        }
                    }
                    Action done = null;
                    // Guards against repeated 100 percent reports so done is assigned once.
                    bool is_run = false;
                    // Uploads to f_path concatenated directly with key, so f_path needs its own
                    // trailing "/"; an existing remote file is overwritten, missing remote folders
                    // are created, and FtpVerify.Retry asks the client to verify the transfer and
                    // retry if that fails.
                    FtpStatus status = client.UploadFile(localfile, Data.CloudInfo.f_path + key, FtpRemoteExists.Overwrite, true, FtpVerify.Retry, delegate (FtpProgress progress)
                    {
                        Console.WriteLine("进度：" + progress.Progress);

                        if (progress.Progress == 100)
                        {
                            if (is_run == true)
                            {
                                return;
                            }
                            is_run = true;
                            done = delegate
                            {
                                MainWindow.form_main.Status_Text("上传完成", Colors.Green);
                                var cus = new Customer();
                                var cu = new Data.cloud_file();
                                cu.file = key;
                                cu.full = localfile;
                                cu.hash = Function.getStr(false, 8);
                                cu.types = Data.server.cloud_name;
                                System.IO.FileInfo f = new System.IO.FileInfo(localfile);
                                cu.size = Tool.GetFileSize(f.Length);
                                cus.hash = cu.hash;
                                cus.filename = cu.file;
                                cus.size = cu.size;
                                cus.info = cu;
                                cus.types = Data.server.cloud_name;
                                cus.update = DateTime.Now.ToString("yyyy-MM-dd HH:mm"); ;
                                form_main.Dispatcher.Invoke(delegate
                                {
                                    custdata.Add(cus);
                                });
                                form_main.Dispatcher.Invoke(delegate
                                {
                                    form_main.null_image.Visibility = Visibility.Hidden;
                                    form_main.DG1.Visibility = Visibility.Visible;
                                });

                                PushCloud(cu.file, Data.server.CLOUD_LINK + "/" + cu.file, cus.size, "FTP", localfile);
                            };
                        }
                        else
                        {
                            MainWindow.form_main.Status_Text("上传中：" + progress.Progress.ToString("f2") + "%", Colors.Orange);
                        }
                    }); //接口如果报错请更新FluentFTP插件
                    // The bookkeeping runs only when the upload reports Success; a failed or
                    // skipped upload leaves done unused.
                    if (status == FtpStatus.Success)
                    {
                        done?.Invoke();
                    }

                }
            }
            catch (FtpException e)
            {
                // Only FtpException is handled here; a message containing "authentication failed"
                // gets its own status text, anything else a generic FTP failure.
                Console.WriteLine("异常:" + e.Message);
                if (e.Message.Contains("authentication failed"))
                {
                    MainWindow.form_main.Status_Text("FTP:身份验证失败", Colors.Orange);
                }
                else
                {
                    MainWindow.form_main.Status_Text("FTP处理失败", Colors.Orange);
                }
            }
        }
        //ftp删除
        public static void delFtp(string key)
        {
            int port = 21;
            string host = Data.CloudInfo.f_host;//域名
            try
            {
                // Same host and port parsing as postFtp, but here inside the try, so a bad port is
                // reported as a failed delete.
                if (Data.CloudInfo.f_host.Contains(":"))
                {
                    var arrHost = Data.CloudInfo.f_host.Split(new Char[] { ':' });
                    port = int.Parse(arrHost[1]);
                    host = arrHost[0];
                }
                using (var client = new FtpClient(host, port, Data.CloudInfo.f_user, Data.CloudInfo.f_password))
                {
                    // Always uses active mode, whatever f_isport says, unlike postFtp which sets
                    // it only when f_isport is "1".
                    client.DataConnectionType = FtpDataConnectionType.PORT;
                    client.Connect();
                    // The remote path is built the same way as in postFtp, f_path followed by key,
                    // so the two must stay in step for a delete to hit the uploaded file.
                    client.DeleteFile(Data.CloudInfo.f_path + key);
                    // Success is assumed once DeleteFile returns; any exception, including connect
                    // or login errors, ends in the catch below.
                    MainWindow.form_main.Status_Text("云端删除成功", Colors.Green);
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                MainWindow.form_main.Status_Text("云端删除失败", Colors.Orange);
            }
        }

        //七牛上传离线
        public static void UploadsQiniu(string url, string name, string size)
        {
            try
            {
                // The zone is configured for Data.CloudInfo.qiniu_bucket with the CLOUD access
                // key, while the fetch itself is signed with qiniu_ak and qiniu_sk.
                Config.AutoZone(Data.server.CLOUD_ACCESS_KEY, Data.CloudInfo.qiniu_bucket, true);

                BucketManager bucket = new BucketManager(
                    new Mac(Data.CloudInfo.qiniu_ak, Data.CloudInfo.qiniu_sk)
                    );
                // Asks the service to download url itself and store it in qiniu_bucket under name,
                // so no local file or upload progress is involved.
                HttpResult fetchR = bucket.Fetch(url, Data.CloudInfo.qiniu_bucket, name);

                // Any code other than 200 means the fetch was not accepted, and nothing is pushed
                // or added to the list.
                if (fetchR.Code != 200)
                {
                    MainWindow.form_main.Status_Text("离线上传提交失败", Colors.OrangeRed);
                    Console.WriteLine("fetch error: " + fetchR.ToString());
                }
                else
                {
                    MainWindow.form_main.Status_Text("离线上传提交成功", Colors.Green);

                    // Unlike the other upload paths, PushCloud runs before the grid row is added,
                    // with the literal "clouodfile" as the path since there is no local file.
                    PushCloud(name, Data.server.CLOUD_LINK + "/" + name, size, "七牛云", "clouodfile");
                    Console.WriteLine(fetchR.ToString());

                    var cus = new Customer();
                    var cu = new Data.cloud_file();
                    cu.file = name;
                    cu.full = "clouodfile";
                    cu.hash = Function.getStr(false, 8);
                    cu.types = Data.server.cloud_name;
                    // The size string comes from the caller unchanged; it is not measured here,
                    // since no local file exists to read.
                    cu.size = size;
                    cus.hash = cu.hash;
                    cus.filename = cu.file;
                    cus.size = cu.size;
                    cus.info = cu;
                    cus.types = Data.server.cloud_name;
                    cus.update = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    form_main.Dispatcher.Invoke(delegate
                    {
                        custdata.Add(cus);
                    });
                    form_main.Dispatcher.Invoke(delegate
                    {
                        form_main.null_image.Visibility = Visibility.Hidden;
                        form_main.DG1.Visibility = Visibility.Visible;
                    });
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Failures here are shown in red, unlike the orange used by the other methods.
                MainWindow.form_main.Status_Text("离线上传处理异常", Colors.Red);
            }
        }
    }
}
