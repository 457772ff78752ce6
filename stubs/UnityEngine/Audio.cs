// Plain stand-in for the Unity engine's audio: sources keep play state and time (nothing is heard), clips know their length.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum AudioType
    {
        OGGVORBIS
    }

    public class AudioClip : Object
    {
        public float length { get; }

        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _time;

        public bool isPlaying { get; private set; }

        // A new clip stops playback and rewinds.
        public AudioClip clip
        {
            get => _clip;
            set
            {
                _clip = value;
                isPlaying = false;
                _time = 0;
            }
        }

        public float time
        {
            get => _time;
            set => _time = _clip ? Mathf.Clamp(value, 0, _clip.length) : 0;
        }

        // Resumes when paused, restarts when already playing.
        public void Play()
        {
            if (!_clip)
            {
                return;
            }
            if (isPlaying)
            {
                _time = 0;
            }
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            _time = 0;
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            Host.Tick += Step;
        }

        // Time runs with game time; at the clip's end playback stops and rewinds.
        static void Step()
        {
            foreach (var s in FindObjectsOfType<AudioSource>())
            {
                if (!s.isPlaying || !s.enabled)
                {
                    continue;
                }
                if (!s._clip)
                {
                    s.Stop();
                    continue;
                }
                s._time += Time.deltaTime;
                if (s._time >= s._clip.length)
                {
                    s.Stop();
                }
            }
        }
    }
}
