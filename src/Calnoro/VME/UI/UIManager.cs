/*
 * Makes sure the shared scenes are present when a content scene is opened on its own. In Awake,
 * unless this object sits in the scene named Persistent, it loads Persistent additively by name if
 * it is not already loaded. It also loads the UI scene additively through Addressables from the
 * serialized reference.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace Calnoro.VME.UI
{
    
    public class UIManager : MonoBehaviour
    {
        [SerializeField] private AssetReference uiSceneAssetReference;

        private void Awake()
        {
            if (!gameObject.scene.name.Equals("Persistent"))
            {
                Scene persistentScene = SceneManager.GetSceneByName("Persistent");
                Scene uiScene = SceneManager.GetSceneByName("UI");

                if (!persistentScene.isLoaded)
                {
                    SceneManager.LoadScene("Persistent", LoadSceneMode.Additive);
                }
                
                if (!uiScene.isLoaded)
                {
                    // Activates the UI scene as soon as it loads, with load priority 100.
                    Addressables.LoadSceneAsync(uiSceneAssetReference, LoadSceneMode.Additive, true, 100).Completed += UISceneLoadComplete;
                }
            }
        }

        void UISceneLoadComplete(AsyncOperationHandle<SceneInstance> obj)
        {
        
        }
    }
    
}
