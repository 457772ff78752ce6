/*
 * Score ring: tweens a disc's end angle and a number to a value scaled against a maximum.
 * UpdateValue starts from empty each call and runs for 1.5 seconds with a spring ease.
 */
using TMPro;
using UnityEngine;

namespace MivoRia.Graph
{
    public class GraphArc : MonoBehaviour
    {
        [SerializeField] private Shapes.Disc foregroundDisc;
        [SerializeField] private TextMesh value;

        public void UpdateValue(float newValue, float valueMax)
        {
            // Example: 75 of 100 gives 0.75; values over the maximum clamp to a full ring.
            newValue = Mathf.Clamp01(newValue / valueMax);
                
            LeanTween.value(foregroundDisc.gameObject, 0f, newValue, 1.5f).setEase(LeanTweenType.easeSpring)
                .setOnUpdate(val =>
                {
                    // The fraction becomes the angle of that share of a full turn in radians, so
                    // 0.75 ends at 1.5π and the text reads 75.00.
                    var newRotation = (Mathf.Deg2Rad * val) * 360;
                    foregroundDisc.AngRadiansEnd = newRotation;
                    value.text = (val * valueMax).ToString("F2");
                });
        }
    }
}
