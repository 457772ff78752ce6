/*
 * Links the video control canvas to the shared UniversalMediaPlayer, taken from the scene's
 * VideoPlayerManager. The buttons call the player directly, and the slider both follows the
 * player's position events and seeks the player when moved. The canvas shows on zoom only when the
 * manager has a current video handler, and it hides on unzoom or when another object is touched.
 * Each scene load finds the "Player" object again and subscribes to its zoom events, and each
 * unload unsubscribes. Start needs the manager, its player and SceneController.Instance to exist.
 */
using Calnoro.VME.Media;
using UMP;
using UnityEngine;
using UnityEngine.UI;

namespace Calnoro.VME.Scripts.UI
{
    public class VideoUIManager : MonoBehaviour
    {
        UniversalMediaPlayer ump;
        VideoPlayerManager vpm;
        [SerializeField] private GameObject videoUICanvas;
        [SerializeField] private Slider positionSlider;

        GameObject player;
        Calnoro.VME.Player.PlayerMover playerMover;

        void Start()
        {
            videoUICanvas.SetActive(true);

            vpm = FindObjectOfType<VideoPlayerManager>();
            ump = vpm.ump;

            // Removed in OnDestroy, and only while the player still exists.
            ump.EventManager.PlayerPositionChangedListener += OnPlayerPositionChanged;          

            Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
            Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
            AfterSceneLoad();
        }

        public void PlayButton()
        {
            ump.Play();
        }

        public void PauseButton()
        {
            ump.Pause();
        }

        public void StopButton()
        {
            ump.Stop(false);
        }

        public void OnPlayerPositionChanged(float position)
        {            
            positionSlider.value = position;
        }

        public void PositionChanged()
        {
            // Writes the slider value straight to Position, on the same scale the position events
            // report.
            ump.Position = positionSlider.value;
        }

        void AfterSceneLoad()
        {
            // Throws when no object tagged "Player" is in the loaded scene.
            player = GameObject.FindGameObjectWithTag("Player");
            playerMover = player.GetComponent<Calnoro.VME.Player.PlayerMover>();

            if (playerMover)
            {
                playerMover.OnZoom += OnZoom;
                playerMover.OnUnzoom += OnUnzoom;
            }

            videoUICanvas.SetActive(false);

            // Removed again in BeforeSceneUnload, so only one subscription is live at a time.
            TouchableObject.OnNewObjectTouched += OnNewObjectTouched;
        }

        void BeforeSceneUnload()
        {
            if (playerMover)
            {
                playerMover.OnZoom -= OnZoom;
                playerMover.OnUnzoom -= OnUnzoom;
            }

            TouchableObject.OnNewObjectTouched -= OnNewObjectTouched;
        }

        private void OnDestroy()
        {
            if (ump)
            {
                ump.EventManager.PlayerPositionChangedListener -= OnPlayerPositionChanged;
            }
            if (Calnoro.VME.Scripts.Baz.SceneController.Instance)
            {
                Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;
                Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
        }

        void OnNewObjectTouched()
        {
            videoUICanvas.SetActive(false);
        }

        void OnZoom()
        {
            // currentHandler is set only while a video has focus, so zooming onto anything else
            // keeps the canvas hidden.
            if (vpm.currentHandler)
            {
                videoUICanvas.SetActive(true);
            }
        }

        void OnUnzoom()
        {
            videoUICanvas.SetActive(false);
        }
    }
}
