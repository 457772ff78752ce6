using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// Swaps the room behind a fade: the persistent scenes stay loaded and only the active room is
    /// unloaded and replaced.
    /// </summary>
    public class SceneController : Singleton<SceneController>
    {
        public event Action BeforeSceneUnload;
        public event Action AfterSceneLoad;

        public CanvasGroup faderCanvasGroup;
        public float fadeDuration = 1f;
        public SaveData playerSaveData;

        private bool isFading;

        /// <summary>
        /// A call while a room change is still fading or loading is ignored.
        /// </summary>
        public void FadeAndLoadScene(AssetReference scene)
        {
            if (!isFading)
            {
                StartCoroutine(FadeAndSwitchScenes(scene));
            }
        }

        private IEnumerator FadeAndSwitchScenes(AssetReference scene)
        {
            isFading = true;
            yield return StartCoroutine(Fade(1f));

            // Savers and managers act while the old room is still there.
            if (BeforeSceneUnload != null)
            {
                BeforeSceneUnload();
            }

            yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());

            AsyncOperationHandle<SceneInstance> handle = Addressables.LoadSceneAsync(scene, LoadSceneMode.Additive);
            yield return handle;
            SceneManager.SetActiveScene(handle.Result.Scene);

            if (AfterSceneLoad != null)
            {
                AfterSceneLoad();
            }

            yield return StartCoroutine(Fade(0f));
            isFading = false;
        }

        /// <summary>
        /// Moves the fader's alpha to finalAlpha over fadeDuration seconds; without a fader the
        /// room still changes, unfaded.
        /// </summary>
        private IEnumerator Fade(float finalAlpha)
        {
            if (faderCanvasGroup == null)
            {
                yield break;
            }

            float startAlpha = faderCanvasGroup.alpha;
            for (float time = 0f; time < fadeDuration; time += Time.deltaTime)
            {
                faderCanvasGroup.alpha = Mathf.Lerp(startAlpha, finalAlpha, time / fadeDuration);
                yield return null;
            }

            faderCanvasGroup.alpha = finalAlpha;
        }
    }
}
