// Stand-in for Unity's WWW (UnityEngine): file:// or a plain path is read from disk, http(s) goes through HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> load;

        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            load = Fetch(url);
        }

        static Task<byte[]> Fetch(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return http.GetByteArrayAsync(url);
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            try
            {
                return Task.FromResult(File.ReadAllBytes(path));
            }
            catch (Exception e)
            {
                return Task.FromException<byte[]>(e);
            }
        }

        public override bool keepWaiting => !load.IsCompleted;

        byte[] bytes => load.IsCompletedSuccessfully ? load.Result : Array.Empty<byte>();

        // Only the size is kept: width and height from the PNG header.
        public void LoadImageIntoTexture(Texture2D texture)
        {
            (int w, int h) = Png.Size(bytes);
            // Unity also accepts JPG data, which here falls through to this error.
            if (w > 0 && h > 0) texture.Reinitialize(w, h);
            else Debug.LogError("WWW.LoadImageIntoTexture: " + url + " is not a PNG image.");
        }

        /// <summary>
        /// Does nothing here, while Unity's Dispose aborts a download that is still running.
        /// </summary>
        public void Dispose() { }
    }
}
