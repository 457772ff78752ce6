/*
 * Spawns a pod from hyperloopPodPrefab at this object's position and rotation in a loop that
 * starts 0.2 s after Start. Each pod is tweened 200 units toward negative world x over 10 s with
 * cubic ease-in, then destroyed.
 */
using UnityEngine;

public class HyperloopPod : MonoBehaviour
{
    public GameObject hyperloopPodPrefab;
    
    void Start()
    {
        LeanTween.delayedCall(gameObject, 0.2f, SpawnAndAnimatePods);
    }

    private void SpawnAndAnimatePods()
    {
        // setOnCompleteOnStart fires the spawn immediately, and setRepeat(-1) repeats it every 14
        // s forever. Each trip lasts 10 s, so one pod is gone before the next appears.
        LeanTween.delayedCall(gameObject, 14f, () =>
        {
            var goTransform = transform;
            var pod = Instantiate(hyperloopPodPrefab, goTransform.position, goTransform.rotation);
            
            LeanTween.moveX(pod, pod.transform.position.x-200, 10f)
                .setEase(LeanTweenType.easeInCubic).setOnComplete(() => Destroy(pod));
        }).setOnCompleteOnStart(true).setRepeat(-1);
    }
}
