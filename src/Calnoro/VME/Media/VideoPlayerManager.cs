/*
 * Drives the one shared UniversalMediaPlayer for every VideoHandler. currentHandler names the
 * handler whose screens and path the player is using. Focusing the same handler again only resumes
 * playback. Focusing a different one pauses the player, moves it to that handler's screens and
 * path, and seeks to the handler's saved position. OnPlaying repeats that seek when playback
 * starts, buffering shows the handler's loading indicator, and scene changes stop the player and
 * clear the handler. Start needs SceneController.Instance to exist.
 */
using UMP;
using UnityEngine;

namespace Calnoro.VME.Media
{
    public class VideoPlayerManager : MonoBehaviour
    {
        public UniversalMediaPlayer ump;
        public VideoHandler currentHandler;

        void Start()
        {
            ump.EventManager.PlayerBufferingListener += OnBuffering;
            ump.EventManager.PlayerPlayingListener += OnPlaying;
            ump.EventManager.PlayerImageReadyListener += OnImageReady;
            ump.EventManager.PlayerEncounteredErrorListener += OnEncounteredError;

            Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
            Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
            AfterSceneLoad();
        }

        private void OnEncounteredError()
        {
            Debug.Log("Could not play video");
            if (ump.IsPlaying)
            {
                ump.Stop();
            }
        }

        private void OnDestroy()
        {
            if (Calnoro.VME.Scripts.Baz.SceneController.Instance)
            {
                Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;
                Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
            if (ump)
            {
                ump.EventManager.PlayerBufferingListener -= OnBuffering;
                ump.EventManager.PlayerPlayingListener -= OnPlaying;
                ump.EventManager.PlayerImageReadyListener -= OnImageReady;
                ump.EventManager.PlayerEncounteredErrorListener -= OnEncounteredError;
            }
        }

        public void OnFocus(VideoHandler handler)
        {
            // Same handler: resume only, with no change of path or seek.
            if (currentHandler && currentHandler == handler)
            {
                if (!ump.IsPlaying)
                {
                    ump.Play();
                }
                return;
            }

            if (ump.IsPlaying)
            {
                ump.Pause();
            }
            currentHandler = handler;
            // The screens and path must be set before Play so the new source renders on this
            // handler's objects.
            ump.RenderingObjects = currentHandler.screens;
            ump.Path = currentHandler.GetPath();
            ump.Play();
            // Seeks to the saved position, or to 0 if there is none.
            ump.Position = GetPosition();
        }

        public void OnFocusLost()
        {
            if (ump.IsPlaying)
            {
                ump.Pause();
            }
            currentHandler = null;
        }

        private float GetPosition()
        {
            // For example, 0.4 returns 0.4, while 0 or 1 returns 0, so a finished or unsaved video
            // starts over.
            if (currentHandler.lastPosition > 0 && currentHandler.lastPosition < 1)
            {
                return currentHandler.lastPosition;
            }
            return 0;
        }

        void AfterSceneLoad()
        {
            currentHandler = null;
        }

        void BeforeSceneUnload()
        {
            // Stopped before the unload, since the handlers and screens in the old scene go away.
            ump.Stop();
            currentHandler = null;
        }

        private void OnBuffering(float obj)
        {
            if (currentHandler)
            {
                // The handler ignores calls while its indicator is already showing, so repeated
                // buffering events are harmless.
                currentHandler.TriggerLoadingAnimation();
            }
        }

        private void OnPlaying()
        {
            if (!currentHandler)
            {
                return;
            }
            // When playback starts, the player is moved to the saved position if it differs.
            var savedPosition = GetPosition();
            if(savedPosition != ump.Position)
            {
                ump.Position = savedPosition;
            }
        }

        /// <summary>
        /// The screens are reassigned once a frame is ready, so the image reaches the current
        /// handler's renderers. With no current handler they stay as they are.
        /// </summary>
        private void OnImageReady(Texture2D obj)
        {
            if (currentHandler)
            {
                ump.RenderingObjects = currentHandler.screens;
            }
        }
    }
}
