/*
 * Tracks which text handler has focus and announces each new focus through OnTextChanged. Focus
 * loss, scene load and scene unload all clear the current handler. The SceneController
 * subscriptions made in Start are removed in OnDestroy.
 */
using System;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;

namespace Calnoro.VME.Media
{
    public class TextDisplayManager : MonoBehaviour
    {
        public event Action<TextHandler> OnTextChanged;
    
        public TextHandler currentHandler;
    
        void Start()
        {
            SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
            SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;

            AfterSceneLoad();
        }
    
        private void OnDestroy()
        {
            if (SceneController.Instance)
            {
                SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;
                SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
            }
        }
    
        public void OnFocus(TextHandler handler)
        {
            currentHandler = handler;
            // Listeners receive the handler itself and fire on every focus, even when that handler
            // is already current.
            OnTextChanged?.Invoke(handler);
        }
    
        public void OnFocusLost()
        {
            currentHandler = null;
        }
    
        private void AfterSceneLoad()
        {
            currentHandler = null;
        }

        private void BeforeSceneUnload()
        {
            currentHandler = null;
        }
    }
}
