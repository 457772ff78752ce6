/*
 * Shows the title and description of the focused TextHandler on a canvas. TextDisplayManager
 * reports text changes, and the canvas appears on zoom only when that manager has a current
 * handler. Unzooming or touching another object hides it. Each scene load finds the "Player"
 * object again and subscribes to its zoom events, and each unload unsubscribes. Start needs a
 * TextDisplayManager and SceneController.Instance to exist.
 */
using Calnoro.VME.Media;
using UnityEngine;
using TMPro;
using Calnoro.VME.Player;
using Calnoro.VME.Scripts.Baz;

namespace Calnoro.VME.Scripts.UI
{
    public class TextUIManager : MonoBehaviour
    {
        [SerializeField] private GameObject textUICanvas;
        public TMP_Text title, description;

        GameObject _player;
        PlayerMover _playerMover;
        TextDisplayManager _tdm;

        void Start()
        {
            textUICanvas.SetActive(true);

            _tdm = FindObjectOfType<TextDisplayManager>();
            _tdm.OnTextChanged += OnTextChanged;

            Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
            Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
            AfterSceneLoad();
        }

        /// <summary>
        /// Only fills the text fields. When the canvas shows is decided by the zoom and touch
        /// handlers.
        /// </summary>
        private void OnTextChanged(TextHandler th)
        {
            title.text = th.title != "" ? th.title : "";
            description.text = th.description != "" ? th.description : "";
        }

        void OnNewObjectTouched()
        {
            textUICanvas.SetActive(false);
        }

        void OnZoom()
        {
            // With no current text handler, zooming leaves the canvas hidden.
            if (_tdm.currentHandler)
            {
                textUICanvas.SetActive(true);
            }
        }

        void OnUnzoom()
        {
            textUICanvas.SetActive(false);
        }

        void AfterSceneLoad()
        {
            // Throws when no object tagged "Player" is in the loaded scene.
            _player = GameObject.FindGameObjectWithTag("Player");
            _playerMover = _player.GetComponent<PlayerMover>();

            if (_playerMover)
            {
                _playerMover.OnZoom += OnZoom;
                _playerMover.OnUnzoom += OnUnzoom;
            }

            // The canvas starts each scene hidden until a zoom with a current handler.
            textUICanvas.SetActive(false);

            // Removed again in BeforeSceneUnload, so only one subscription is live at a time.
            TouchableObject.OnNewObjectTouched += OnNewObjectTouched;
        }

        void BeforeSceneUnload()
        {
            if (_playerMover)
            {
                _playerMover.OnZoom -= OnZoom;
                _playerMover.OnUnzoom -= OnUnzoom;
            }

            TouchableObject.OnNewObjectTouched -= OnNewObjectTouched;
        }

        private void OnDestroy()
        {
            _tdm.OnTextChanged -= OnTextChanged;
            if (Calnoro.VME.Scripts.Baz.SceneController.Instance)
            {
                Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;
                Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
        }
    }
}
