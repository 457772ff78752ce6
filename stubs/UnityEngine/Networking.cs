// Plain stand-in for the Unity engine's web requests: an HTTP GET with HttpClient off the main thread, finished in the frame loop; OGG length via NVorbis.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        static HttpClient client;
        static IWebProxy clientProxy;

        public string url { get; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// Until the request finishes, result reads Success here, the enum's default, where Unity
        /// reports InProgress.
        /// </summary>
        public Result result { get; private set; }
        public string error { get; private set; }

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        // A client per proxy setting, so a proxy set by the host later is followed.
        static HttpClient Client()
        {
            if (client == null || clientProxy != HttpClient.DefaultProxy)
            {
                clientProxy = HttpClient.DefaultProxy;
                client = new HttpClient();
            }
            return client;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            var http = Client();
            var handler = downloadHandler;
            Task.Run(async () =>
            {
                Result r;
                string err = null;
                try
                {
                    using var resp = await http.GetAsync(url);
                    byte[] body = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode)
                    {
                        r = Result.ProtocolError;
                        err = $"HTTP/{resp.Version} {(int)resp.StatusCode} {resp.ReasonPhrase}";
                    }
                    else
                    {
                        err = handler?.Process(body);
                        r = err == null ? Result.Success : Result.DataProcessingError;
                    }
                }
                catch (Exception e)
                {
                    r = Result.ConnectionError;
                    err = e.InnerException?.Message ?? e.Message;
                }
                Host.Post(() =>
                {
                    if (r == Result.Success)
                    {
                        handler?.Finish();
                    }
                    error = err;
                    result = r;
                    op.Complete();
                });
            });
            return op;
        }

        /// <summary>
        /// Dispose does nothing in this stub, while Unity's Dispose releases the request and its
        /// handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, new DownloadHandlerAudioClip(uri, audioType));
    }

    public class DownloadHandler
    {
        // Off the main thread: an error text when the bytes won't decode.
        internal virtual string Process(byte[] body) => null;

        // On the main thread, after a successful Process.
        internal virtual void Finish()
        {
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        readonly AudioType type;
        double seconds;

        /// <summary>
        /// streamAudio is stored but never read here, so it changes nothing, unlike Unity, where it
        /// makes the clip stream.
        /// </summary>
        public bool streamAudio { get; set; }
        public AudioClip audioClip { get; private set; }

        public DownloadHandlerAudioClip(string uri, AudioType audioType)
        {
            this.uri = uri;
            type = audioType;
        }

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;

        internal override string Process(byte[] body)
        {
            try
            {
                // Every audio type is decoded as Ogg Vorbis here, whatever audioType says, while
                // Unity picks the decoder from the AudioType.
                using var reader = new NVorbis.VorbisReader(new MemoryStream(body), false);
                seconds = reader.TotalTime.TotalSeconds;
                return null;
            }
            catch (Exception e)
            {
                return "Could not decode the " + type + " audio data: " + e.Message;
            }
        }

        internal override void Finish()
        {
            audioClip = new AudioClip(Path.GetFileNameWithoutExtension(new Uri(uri).AbsolutePath), (float)seconds);
        }
    }
}
