/*
 * Abstract base for touchable data pods that sets the floating cube's idle animation when the pod
 * starts. Start runs TouchableObject's own Start, then tweens dataCube to bob and spin forever,
 * with randomized durations and directions so pods don't move in step.
 */
using Calnoro.VME.Media;
using TMPro;
using UnityEngine;

namespace MivoRia.DataPod
{
    public abstract class DataPod : TouchableObject
    {
        [SerializeField] GameObject dataCube;
        [SerializeField] protected TextMesh label;

        protected override void Start()
        {
            base.Start();
            // Moves up 0.4 units from where it starts and back, each leg 1.5 to 2 seconds,
            // ping-ponging without end.
            LeanTween.moveY(dataCube, dataCube.transform.position.y + 0.4f, Random.Range(1.5f, 2f))
                .setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
            var rotateDegrees = 360f;
            // A coin flip picks the spin direction; the second flip acts on the already-flipped
            // value, so the two axes turn independently of each other.
            if (Random.value > 0.5)
            {
                rotateDegrees *= -1;
            }

            // One full turn about local up every 30 to 50 seconds; setRepeat(-1) repeats without
            // limit.
            LeanTween.rotateAroundLocal(dataCube, Vector3.up, rotateDegrees, Random.Range(30f, 50f))
                .setRepeat(-1);

            if (Random.value > 0.5)
            {
                rotateDegrees *= -1;
            }

            LeanTween.rotateAroundLocal(dataCube, Vector3.forward, rotateDegrees, Random.Range(30f, 50f))
                .setRepeat(-1);
        }
    }
}
