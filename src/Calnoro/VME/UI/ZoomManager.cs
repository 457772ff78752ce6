/*
 * Swaps the main toolbar for a back button while the player is zoomed. After each scene load, and
 * once at Start, it finds the object tagged Player and subscribes to its PlayerMover's zoom and
 * unzoom events. It then resets to the unzoomed layout. Before an unload it unsubscribes, and the
 * back button handler calls Unzoom on the same mover.
 */
using Calnoro.VME.Player;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;

namespace Calnoro.VME.UI
{
    public class ZoomManager : MonoBehaviour
    {
        public GameObject mainToolbar;
        public GameObject backButton;
        
        private GameObject player;

        private PlayerMover playerMover;
        
        // Start is called before the first frame update
        void Start()
        {
            Singleton<SceneController>.Instance.AfterSceneLoad += AfterSceneLoad;
            Singleton<SceneController>.Instance.BeforeSceneUnload += BeforeSceneUnload;
            AfterSceneLoad();
        }

        public void BackButtonClicked()
        {
            // Relies on AfterSceneLoad having found a PlayerMover in the current scene.
            playerMover.Unzoom();
        }

        private void OnDestroy()
        {
            if (Singleton<SceneController>.Instance)
            {
                Singleton<SceneController>.Instance.AfterSceneLoad -= AfterSceneLoad;
                Singleton<SceneController>.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
        }
        
        void AfterSceneLoad()
        {
            player = GameObject.FindGameObjectWithTag("Player");
            // Each loaded scene needs an object tagged Player; the null check below covers only a
            // Player without a PlayerMover.
            playerMover = player.GetComponent<PlayerMover>();

            if (playerMover)
            {
                playerMover.OnZoom += OnZoom;
                playerMover.OnUnzoom += OnUnzoom;
            }
            
            // Each new scene starts unzoomed, so the back button is hidden and the toolbar shown.
            backButton.SetActive(false);
            mainToolbar.SetActive(true);
        }

        void BeforeSceneUnload()
        {
            // Dropping the handlers before unload keeps the outgoing scene's mover from still
            // calling into this component after the next scene's mover is hooked.
            if (playerMover)
            {
                playerMover.OnZoom -= OnZoom;
                playerMover.OnUnzoom -= OnUnzoom;
            }
        }

        void OnZoom()
        {
            backButton.SetActive(true);
            mainToolbar.SetActive(false);
        }

        void OnUnzoom()
        {
            backButton.SetActive(false);
            mainToolbar.SetActive(true);
        }
    }
    
}
