// Plain stand-in for the Universal Media Player video player: Play opens the HLS playlist at Path, the position runs with game time; no video is decoded or drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UMP
{
    public class PlayerEvents
    {
        public event Action<float> PlayerBufferingListener;
        public event Action PlayerPlayingListener;
        public event Action<Texture2D> PlayerImageReadyListener;
        public event Action PlayerEncounteredErrorListener;
        public event Action PlayerPausedListener;
        public event Action PlayerStoppedListener;
        public event Action<float> PlayerPositionChangedListener;

        internal void Buffering(float percent) => Raise(PlayerBufferingListener, percent);
        internal void Playing() => Raise(PlayerPlayingListener);
        internal void ImageReady(Texture2D frame) => Raise(PlayerImageReadyListener, frame);
        internal void EncounteredError() => Raise(PlayerEncounteredErrorListener);
        internal void Paused() => Raise(PlayerPausedListener);
        internal void Stopped() => Raise(PlayerStoppedListener);
        internal void PositionChanged(float position) => Raise(PlayerPositionChangedListener, position);

        // A throwing listener is logged and the others still run.
        static void Raise(Delegate listeners, params object[] args)
        {
            foreach (var listener in listeners?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    listener.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }

    public class UniversalMediaPlayer : MonoBehaviour
    {
        static readonly List<UniversalMediaPlayer> running = new List<UniversalMediaPlayer>();
        static readonly object gate = new object();
        static HttpClient client;
        static IWebProxy clientProxy;
        static int session;

        static UniversalMediaPlayer()
        {
            Host.Tick += TickAll;
            Host.Resetting += () =>
            {
                running.Clear();
                Interlocked.Increment(ref session);
            };
        }

        static HttpClient Client
        {
            get
            {
                lock (gate)
                {
                    if (client == null || clientProxy != HttpClient.DefaultProxy)
                    {
                        clientProxy = HttpClient.DefaultProxy;
                        client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                    }
                    return client;
                }
            }
        }

        readonly PlayerEvents events = new PlayerEvents();
        GameObject[] renderingObjects;
        // Playback state: a copy made by Instantiate starts without media.
        [NonSerialized] string openingPath, openedPath;
        [NonSerialized] int openId, width, height;
        [NonSerialized] double duration;
        [NonSerialized] float position;
        [NonSerialized] Texture2D frame;
        [NonSerialized] bool imageSent;

        public PlayerEvents EventManager => events;
        public string Path { get; set; }
        [field: NonSerialized] public bool IsPlaying { get; private set; }
        // Milliseconds of the open media (the sum of its #EXTINF), 0 while none is open.
        public long Length => openedPath == null ? 0 : (long)(duration * 1000);

        public GameObject[] RenderingObjects
        {
            get => renderingObjects;
            set
            {
                renderingObjects = value;
                if (IsPlaying && openedPath != null)
                {
                    Show();
                }
            }
        }

        // 0..1 of the media; setting it seeks (kept while the media opens).
        public float Position
        {
            get => position;
            set
            {
                float p = Math.Clamp(value, 0f, 1f);
                if (p != position)
                {
                    position = p;
                    events.PositionChanged(p);
                }
            }
        }

        public void Play()
        {
            if (IsPlaying)
            {
                return;
            }
            IsPlaying = true;
            if (!running.Contains(this))
            {
                running.Add(this);
            }
            if (openedPath != null && openedPath == Path)
            {
                Begin();
            }
            else if (openingPath == null || openingPath != Path)
            {
                Open();
            }
        }

        public void Pause()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                events.Paused();
            }
        }

        // The stand-in has no pixels, so there is no frame to clear.
        public void Stop(bool clearVideoTexture = true)
        {
            bool active = IsPlaying || openedPath != null || openingPath != null;
            IsPlaying = false;
            openedPath = openingPath = null;
            openId++;
            if (active)
            {
                position = 0;
                events.Stopped();
            }
        }

        void Open()
        {
            openedPath = null;
            openingPath = Path;
            position = 0;
            int id = ++openId, started = session;
            string path = Path;
            // Buffering is reported only as 0 here and as 100 once the playlist loads, whereas UMP
            // reports the buffer's progress as it fills.
            events.Buffering(0);
            Task.Run(async () =>
            {
                Media media = null;
                try
                {
                    media = await Load(path);
                }
                catch (Exception)
                {
                }
                Host.Post(() =>
                {
                    if (started == session && id == openId && this)
                    {
                        Opened(path, media);
                    }
                });
            });
        }

        void Opened(string path, Media media)
        {
            openingPath = null;
            if (media == null)
            {
                IsPlaying = false;
                events.EncounteredError();
                return;
            }
            openedPath = path;
            duration = media.Duration;
            width = media.Width;
            height = media.Height;
            frame = new Texture2D(width, height);
            imageSent = false;
            events.Buffering(100);
            if (IsPlaying)
            {
                Begin();
            }
        }

        void Begin()
        {
            Show();
            if (!imageSent)
            {
                imageSent = true;
                events.ImageReady(frame);
            }
            events.Playing();
        }

        // Puts the frame texture on the rendering objects' renderers.
        void Show()
        {
            if (!frame)
            {
                frame = new Texture2D(width, height);
            }
            foreach (var go in renderingObjects ?? Array.Empty<GameObject>())
            {
                var renderer = go ? go.GetComponent<Renderer>() : null;
                var material = renderer ? renderer.material : null;
                if (material && material.GetTexture("_MainTex") != frame)
                {
                    material.SetTexture("_MainTex", frame);
                }
            }
        }

        static void TickAll()
        {
            foreach (var player in running.ToArray())
            {
                if (!player || !player.IsPlaying)
                {
                    running.Remove(player);
                }
                else if (player.openedPath != null)
                {
                    player.Advance(Time.deltaTime);
                }
            }
        }

        void Advance(float dt)
        {
            Show();
            position = (float)Math.Min(1, position + dt / duration);
            events.PositionChanged(position);
            if (position >= 1)
            {
                IsPlaying = false;
                openedPath = null;
                // Reaching the end is reported through Stopped, since this stub has no end-reached
                // event of the kind UMP raises.
                events.Stopped();
            }
        }

        class Media
        {
            public double Duration;
            public int Width = 16, Height = 9;
        }

        // A master playlist's first variant is followed; the duration is the sum of the #EXTINF values.
        static async Task<Media> Load(string path)
        {
            // Only an HLS playlist at an absolute URI opens, and anything else ends in
            // EncounteredError, whereas UMP itself also plays ordinary video files and other
            // streams.
            var uri = new Uri(path);
            var media = new Media();
            string[] lines = await Fetch(uri);
            int inf = Array.FindIndex(lines, l => l.StartsWith("#EXT-X-STREAM-INF"));
            if (inf >= 0)
            {
                var size = Regex.Match(lines[inf], @"RESOLUTION=(\d+)x(\d+)");
                if (size.Success)
                {
                    media.Width = int.Parse(size.Groups[1].Value);
                    media.Height = int.Parse(size.Groups[2].Value);
                }
                uri = new Uri(uri, lines.Skip(inf + 1).First(l => l.Length > 0 && !l.StartsWith("#")));
                lines = await Fetch(uri);
            }
            foreach (var line in lines.Where(l => l.StartsWith("#EXTINF:")))
            {
                media.Duration += double.Parse(line.Substring(8).Split(',')[0], CultureInfo.InvariantCulture);
            }
            if (media.Duration <= 0)
            {
                throw new InvalidDataException("No media segments in " + uri);
            }
            return media;
        }

        static async Task<string[]> Fetch(Uri uri)
        {
            using (var answer = await Client.GetAsync(uri))
            {
                answer.EnsureSuccessStatusCode();
                string text = await answer.Content.ReadAsStringAsync();
                if (!text.TrimStart('\uFEFF').StartsWith("#EXTM3U"))
                {
                    throw new InvalidDataException("Not an HLS playlist: " + uri);
                }
                return text.Split('\n').Select(l => l.Trim()).ToArray();
            }
        }
    }
}
