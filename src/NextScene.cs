/*
 * Loads another scene as soon as this component is enabled. It loads nextSceneName when that is
 * non-empty, and otherwise the next scene in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextScene : MonoBehaviour
{

    public string nextSceneName = "";
    
    private void OnEnable()
    {
        if (!nextSceneName.Equals(""))
        {
            SceneManager.LoadScene(nextSceneName);
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
        
    }

    
}
