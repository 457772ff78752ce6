/*
 * Plays the audio of whichever AudioHandler has focus. OnFocus swaps the current handler, stops
 * and clears the old clip when the path differs, and starts a streamed OGG Vorbis download. That
 * clip is kept only if the same handler still has focus when the download arrives. Update turns
 * the source's playback time into a 0–1 Position and raises OnPlayerPositionChanged when it moves,
 * while Play, Pause, Stop and SetPosition drive the AudioSource directly. SceneController load and
 * unload events clear the current handler, and unload also stops playback.
 */
using System;
using System.Collections;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;
using UnityEngine.Networking;

namespace Calnoro.VME.Media
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayerManager : MonoBehaviour
    {
        /// <summary>
        /// Raised from Update with the new 0–1 position, only on frames where it differs from the
        /// previous frame's value.
        /// </summary>
        public event Action<float> OnPlayerPositionChanged;


        public AudioHandler currentHandler;


        private AudioSource _audioSource;

        public float Position;
        private float lastPosition;
        
        /// <summary>
        /// False when the focused handler has no file to play, in which case no download was
        /// started for it.
        /// </summary>
        public bool currentHandlerHasValidSource;

        void Start()
        {
            _audioSource = GetComponent<AudioSource>();

            SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
            SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;

            // Called once directly so the manager starts with no handler, the same state a scene
            // load leaves.
            AfterSceneLoad();
        }

        // Update is called once per frame
        private void Update()
        {
            if(_audioSource.clip)
            {
                // Fraction of the clip played so far: 30 s into a 120 s clip gives 0.25.
                Position = _audioSource.time / _audioSource.clip.length; // This updates the position of the audio
            
                if (Position != lastPosition) {
                    OnPlayerPositionChanged?.Invoke(Position);
                }
                lastPosition = Position;
                
            }
        }

        private void OnDestroy()
        {
            if (SceneController.Instance)
            {
                SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;
                SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
        }

        public void OnFocus(AudioHandler handler)
        {
            // Paths are compared as strings. Two handlers with no file both return null, so
            // focusing the second keeps the first as current.
            if (currentHandler && currentHandler.GetPath() == handler.GetPath()) // same file, do not reload
            {
                return;
            }

            if (currentHandler && currentHandler.GetPath() != handler.GetPath()) // new file, need to reload
            {
                if (_audioSource.isPlaying)
                {
                    Stop();
                }

                _audioSource.clip = null;
            }

            currentHandler = handler;
            var aud = currentHandler.GetPath();
            if (string.IsNullOrEmpty(aud))
            {
                currentHandlerHasValidSource = false;
                Debug.LogWarning("URL empty");
                return;
            }

            currentHandlerHasValidSource = true;

            StartCoroutine(DownloadAndGetReadyToPlay(aud));
        }

        public void OnFocusLost()
        {
        }

        private float GetPosition()
        {
            // Only a saved position strictly between 0 and 1 is resumed; 0, a finished 1 or
            // anything outside that range gives 0.
            return currentHandler.lastPosition > 0 && currentHandler.lastPosition < 1 ? currentHandler.lastPosition : 0;
        }

        private void AfterSceneLoad()
        {
            currentHandler = null;
        }

        private void BeforeSceneUnload()
        {
            // Playback is stopped before the handler is dropped so the old scene's sound does not
            // carry on.
            Stop();
            currentHandler = null;
        }

        private void OnBuffering(float obj)
        {
            currentHandler.TriggerLoadingAnimation();
        }

        private void OnPlaying()
        {
            var requestedPosition = GetPosition();
            if (requestedPosition != Position)
            {
                Position = requestedPosition;
            }
        }

        private void OnImageReady(Texture2D obj)
        {
        }

        IEnumerator DownloadAndGetReadyToPlay(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                yield return null;
            }

            // Requests the URL as OGG Vorbis with streaming turned on; the request is disposed
            // when the using block ends, after the clip has been taken out of it.
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.OGGVORBIS))
            {
                ((DownloadHandlerAudioClip)www.downloadHandler).streamAudio = true;
                yield return www.SendWebRequest();

                // A failed request is only logged, and a download for a file that no longer has focus
                // is dropped, so it cannot replace the focused file's clip.
                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(www.error);
                }
                else if (currentHandler && currentHandler.GetPath() == url)
                {
                    var aud = DownloadHandlerAudioClip.GetContent(www);
                    _audioSource.clip = aud;
                }
            }
        }

        public void Play()
        {
            _audioSource.Play();
        }

        public void Pause()
        {
            _audioSource.Pause();
        }

        public void Stop()
        {
            _audioSource.Stop();
        }

        public void SetPosition(float positionSliderValue)
        {
            // The slider value is a 0–1 fraction of the clip, so 0.5 on a 120 s clip seeks to 60
            // s. A clip must already be loaded, because its length is read here.
            _audioSource.time = positionSliderValue * _audioSource.clip.length;
            
        }
    }
}
