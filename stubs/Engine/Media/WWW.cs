// Stand-in for UnityEngine's WWW: files are read at once, http(s) is fetched with HttpClient (through Stubs.LocalServer.Rewrite).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task mTask;
        byte[] mBytes;
        string mError;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            if (url == null) { mError = "URL is null"; return; }
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                mTask = Task.Run(() => Fetch(Stubs.LocalServer.Rewrite(url)));
            else
                ReadFile(url);
        }

        void ReadFile(string u)
        {
            string path = u;
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(5).TrimStart('/');
                if (!(path.Length > 1 && path[1] == ':')) path = "/" + path;
            }
            if (!File.Exists(path))
            {
                string unescaped = Uri.UnescapeDataString(path);
                if (File.Exists(unescaped)) path = unescaped;
            }
            try { mBytes = File.ReadAllBytes(path); }
            catch (Exception e) { mError = "Couldn't open file " + path + ": " + e.Message; }
        }

        async Task Fetch(string u)
        {
            try
            {
                using (HttpResponseMessage r = await sClient.GetAsync(u).ConfigureAwait(false))
                {
                    byte[] data = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!r.IsSuccessStatusCode) mError = (int)r.StatusCode + " " + r.ReasonPhrase;
                    mBytes = data;
                }
            }
            catch (Exception e)
            {
                mError = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }

        void Finish()
        {
            if (mTask != null && !mTask.IsCompleted)
                try { mTask.Wait(TimeSpan.FromSeconds(30)); } catch (Exception) { }
        }

        /// <summary>
        /// Unlike Unity, where isDone only reports the state, this getter calls Finish and blocks
        /// for up to 30 seconds on a pending HTTP task, and keepWaiting does the same.
        /// </summary>
        public bool isDone { get { Finish(); return mTask == null || mTask.IsCompleted; } }
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Unlike Unity, which reports partial download progress, this gives only 0 or 1.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error { get { Finish(); return mError; } }
        public byte[] bytes { get { Finish(); return mBytes ?? new byte[0]; } }
        public int bytesDownloaded => bytes.Length;
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Texture2D texture
        {
            get
            {
                if (!string.IsNullOrEmpty(error) || bytes.Length == 0) return null;
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public Texture2D textureNonReadable => texture;
        public void LoadImageIntoTexture(Texture2D tex) { if (tex != null) tex.LoadImage(bytes); }
        /// <summary>
        /// Unlike Unity, where Dispose aborts the request and frees its data, this body is empty.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) => s == null ? null : HttpUtility.UrlEncode(s, Encoding.UTF8);
        public static string UnEscapeURL(string s) => s == null ? null : HttpUtility.UrlDecode(s, Encoding.UTF8);
    }
}
