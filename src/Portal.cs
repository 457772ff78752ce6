/*
 * Touched passes a click on the assigned Interactable to the PlayerMover. When the object is
 * selected in the editor, it draws a translucent red unit cube and a 60° frustum in local space.
 */
using Calnoro.VME.Player;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;

public class Portal : MonoBehaviour
{

    [SerializeField]
    private PlayerMover pm;
    
    [SerializeField]
    private Interactable interactable;

    public void Touched()
    {
        pm.OnInteractableClick(interactable);
    }
    private void OnDrawGizmosSelected()
    {
        
        Gizmos.color = new Color(1, 0, 0, .5f);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, new Vector3(1, 1, 1));
        Gizmos.DrawFrustum(Vector3.zero, 60f, 3f, 0f, 1.3f);
    }
}
