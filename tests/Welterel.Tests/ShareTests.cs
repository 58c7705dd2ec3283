using System.Net;
using System.Security.Cryptography;
using System.Text;
using Lib;
using Xunit;

namespace Welterel.Tests
{
    // Sharing: the files a folder adds, and HttpServer serving what Data.User.sharefile holds.
    public class ShareTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("welterel_share").FullName;

        public void Dispose()
        {
            Welterel.Data.User.sharefile.Clear();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void A_folder_gives_its_files_at_every_level_and_its_empty_folders()
        {
            Directory.CreateDirectory(Path.Combine(dir, "sub", "deep"));
            Directory.CreateDirectory(Path.Combine(dir, "empty"));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "sub", "deep", "b.txt"), "b");
            DirectoryList.FileList.Clear();
            DirectoryList.DirectorysList.Clear();

            DirectoryList.GetDirectory(dir);

            Assert.Equal(new[] { Path.Combine(dir, "a.txt"), Path.Combine(dir, "sub", "deep", "b.txt") }, DirectoryList.FileList.Cast<string>().OrderBy(f => f));
            Assert.Equal(new[] { Path.Combine(dir, "empty"), Path.Combine(dir, "sub", "deep") }, DirectoryList.DirectorysList.Cast<string>().OrderBy(f => f));
        }

        [Fact]
        public async Task HttpServer_serves_a_shared_file_by_the_md5_of_its_path()
        {
            string kept = Path.Combine(dir, "影片 1.mp4");
            string gone = Path.Combine(dir, "gone.txt");
            File.WriteAllBytes(kept, Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
            File.WriteAllText(gone, "x");
            Welterel.Data.User.sharefile.AddRange(new[] { kept, gone });
            File.Delete(gone);
            int port = ToolTests.FreePort();
            new HttpServer(port).Start();
            Assert.True(HttpServer.is_run);
            using HttpClient client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port) };

            HttpResponseMessage response = await client.GetAsync("/?qs=" + Md5(kept) + "&d=1");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(File.ReadAllBytes(kept), await response.Content.ReadAsByteArrayAsync());
            Assert.Equal("影片 1.mp4", response.Content.Headers.ContentDisposition.FileNameStar);

            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync("/?qs=" + Md5(gone) + "&d=1")).StatusCode);
            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync("/?qs=" + Md5(Path.Combine(dir, "never.txt")) + "&d=1")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/?d=1")).StatusCode);
        }

        private static string Md5(string path)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(path)));
        }
    }
}
