/*
 * Runs in edit mode as well. Once the game is playing, Start destroys its game object.
 */
using UnityEngine;


[ExecuteAlways]
public class Todo : MonoBehaviour
{

    [SerializeField]
    private TextMesh textMesh;
    
    private void Start()
    {
        if (Application.isPlaying)
        {
           Destroy(gameObject); 
        }
    }

    private void Update()
    {
       
    }
}
