/*
 * Limits a box-projected decal to one receiver. Start subscribes to the BoxProjector's candidate
 * event. The handler then removes, in place, every collider in the given list whose game object is
 * not ExclusiveReceiver. When ExclusiveReceiver is unset, every collider is removed.
 */
using System.Collections.Generic;
using ch.sycoforge.Decal;
using ch.sycoforge.Decal.Projectors;
using UnityEngine;
using Collider = UnityEngine.Collider;

[RequireComponent(typeof(EasyDecal))]
public class CandidateFilter : MonoBehaviour
{
    public GameObject ExclusiveReceiver;
    private EasyDecal decal;

    void Start()
    {
        decal = GetComponent<EasyDecal>();
        var projector = decal.Projector;
        if (projector != null && projector is BoxProjector)
        {
            (projector as BoxProjector).OnCandidatesProcessed += new CandidateProcessHandler(bp_OnCandidatesProcessed);
        }        
    }

    void bp_OnCandidatesProcessed(List<Collider> colliders)
    {
        // Removal waits for a second loop because changing a List while a foreach runs over it
        // throws.
        List<Collider> excludes = new List<Collider>();

        foreach (Collider col in colliders)
        {            
            if (!col.gameObject.Equals(ExclusiveReceiver))
            {                
                excludes.Add(col);
            }
        }

        foreach (Collider exclude in excludes)
        {
            colliders.Remove(exclude);
        }
    }
}
