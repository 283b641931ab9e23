// Stand-in for the Unity engine (UnityEngine.WWW): loads a file:// or http(s):// address on a background
// thread; a coroutine that yields it resumes once it is loaded. texture decodes the bytes (PNG/JPG).
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] data;
        string failure;

        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            new Thread(Load) { IsBackground = true, Name = "WWW " + url }.Start();
        }

        public bool isDone => done;
        public override bool keepWaiting => !done;

        /// <summary>null when loaded, else what went wrong.</summary>
        public string error => done ? failure : null;
        public byte[] bytes => done ? data ?? new byte[0] : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        /// <summary>A new texture of the loaded image (8x8 when the bytes are not an image).</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(bytes)) tex = new Texture2D(8, 8);
                return tex;
            }
        }

        void Load()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    if (File.Exists(uri.LocalPath)) data = File.ReadAllBytes(uri.LocalPath);
                    else failure = "Couldn't open file " + uri.LocalPath;
                    return;
                }
                var request = (HttpWebRequest)WebRequest.Create(uri);
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse r) { response = r; }
                using (response)
                using (var stream = response.GetResponseStream())
                using (var buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    data = buffer.ToArray();
                    if ((int)response.StatusCode >= 400) failure = (int)response.StatusCode + " " + response.StatusDescription;
                }
            }
            catch (Exception e) { failure = e.Message; }
            finally { done = true; }
        }

        public void Dispose() { }
    }
}
