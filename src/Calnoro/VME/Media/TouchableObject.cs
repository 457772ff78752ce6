/*
 * Keeps one object as the focus shared by all instances through the static lastTouched, so
 * touching a new object first takes focus from the previous one. Subclasses put their behaviour in
 * OnFocus and OnFocusLost. Each instance also follows the scene controller: after a load it clears
 * lastTouched, and before an unload it takes focus from the last touched object. The subscriptions
 * made in Start are removed in OnDestroy.
 */
using System;
using UnityEngine;

namespace Calnoro.VME.Media
{
    public class TouchableObject : MonoBehaviour
    {
        /// <summary>
        /// Static, so one value is shared by every subclass. Null means nothing holds focus.
        /// </summary>
        public static TouchableObject lastTouched;
        public static event Action OnNewObjectTouched;
        protected virtual void Start()
        {
            if (Calnoro.VME.Scripts.Baz.SceneController.Instance)
            {
                Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
                Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
            }
            // Called here as well, so starting any instance clears the shared lastTouched.
            AfterSceneLoad();
        }

        private void AfterSceneLoad()
        {
            lastTouched = null;
        }

        private void BeforeSceneUnload()
        {
            if (lastTouched)
            {
                lastTouched.OnFocusLost();
            }
            lastTouched = null;
        }

        private void OnDestroy()
        {
            if (Calnoro.VME.Scripts.Baz.SceneController.Instance)
            {
                Calnoro.VME.Scripts.Baz.SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;
                Calnoro.VME.Scripts.Baz.SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
        }

        /// <summary>
        /// The order matters here. The previous object loses focus before lastTouched moves,
        /// listeners hear of the change before OnFocus runs, and a Zoom component on this object,
        /// if there is one, is activated last.
        /// </summary>
        public virtual void Touched()
        {
            if (lastTouched)
            {
                lastTouched.OnFocusLost();
            }
            lastTouched = this;

            if (OnNewObjectTouched != null)
            {
                OnNewObjectTouched.Invoke();
            }

            OnFocus();

            var zoomScript = GetComponent<Calnoro.VME.Zoom>();
            if (zoomScript)
            {
                zoomScript.ActivateZoom();
            }
        }

        internal virtual void OnFocus()
        {

        }

        internal virtual void OnFocusLost()
        {
            
        }
    }
}
