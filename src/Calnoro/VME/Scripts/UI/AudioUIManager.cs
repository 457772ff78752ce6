/*
 * Links the audio control canvas to AudioPlayerManager and the player's zoom events. Zooming shows
 * the canvas only when the audio manager's handler is the last touched object and has a valid
 * source. Unzooming or touching another object hides it. The buttons and slider forward to the
 * manager, and the manager's position events move the slider back. Each scene load finds the
 * "Player" object again and subscribes to it, and each unload unsubscribes. Start needs an
 * AudioPlayerManager and SceneController.Instance to exist.
 */
using Calnoro.VME.Media;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;
using UnityEngine.UI;

namespace Calnoro.VME.Scripts.UI
{
    public class AudioUIManager : MonoBehaviour
    {
        AudioPlayerManager _apm;

        [SerializeField] private GameObject audioUICanvas;
        [SerializeField] private GameObject controlPanel;
        [SerializeField] private GameObject defaultPanel;
        [SerializeField] private Slider positionSlider;

        GameObject player;
        Calnoro.VME.Player.PlayerMover playerMover;

        void Start()
        {
            audioUICanvas.SetActive(true);

            _apm = FindObjectOfType<AudioPlayerManager>();
            // Keeps the slider in step with playback.
            _apm.OnPlayerPositionChanged += OnPlayerPositionChanged;

            Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
            Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
            AfterSceneLoad();
        }

        public void PlayButton()
        {
            _apm.Play();
        }

        public void PauseButton()
        {
            _apm.Pause();
        }

        public void StopButton()
        {
            _apm.Stop();
        }

        public void OnPlayerPositionChanged(float position)
        {            
            positionSlider.value = position;
        }

        public void PositionChanged()
        {
            _apm.SetPosition(positionSlider.value);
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

            // HideControlsPanel also pauses the audio, so each scene load starts paused with the
            // default panel showing.
            HideControlsPanel();
            HideAudioUICanvas();

            // Added on each load and removed in BeforeSceneUnload, so only one subscription is
            // live at a time.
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
            if (_apm)
            {
                _apm.OnPlayerPositionChanged -= OnPlayerPositionChanged;
            }
            if (Calnoro.VME.Scripts.Baz.SceneController.Instance)
            {
                Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;
                Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
        }

        void OnNewObjectTouched()
        {
            HideAudioUICanvas();
        }

        void OnZoom()
        {
            // All three checks must pass. Otherwise zooming onto an object hides the canvas.
            if (_apm.currentHandler && _apm.currentHandler == TouchableObject.lastTouched && _apm.currentHandlerHasValidSource)
            {
                ShowAudioUICanvas();
            }
            else
            {
                HideAudioUICanvas();
            }
        }

        void OnUnzoom()
        {
            _apm.Pause();
            HideControlsPanel();
            HideAudioUICanvas();
        }

        public void ShowAudioUICanvas()
        {
            audioUICanvas.SetActive(true);
        }

        public void HideAudioUICanvas()
        {
            audioUICanvas.SetActive(false);
        }

        /// <summary>
        /// Opening the controls starts playback, and HideControlsPanel pauses it, so the panel
        /// state and playback stay linked.
        /// </summary>
        public void ShowControlsPanel()
        {
            defaultPanel.SetActive(false);
            controlPanel.SetActive(true);
            _apm.Play();
        }

        public void HideControlsPanel()
        {
            controlPanel.SetActive(false);
            defaultPanel.SetActive(true);
            _apm.Pause();
        }
    }
}
