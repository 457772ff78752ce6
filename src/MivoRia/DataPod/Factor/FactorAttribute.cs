/*
 * One attribute row: a name label and a bar whose fill and number animate to a new value.
 * UpdateValue scales the value against a maximum and tweens from empty over 1.5 seconds.
 */
using TMPro;
using UnityEngine;

namespace MivoRia.DataPod.Factor
{
    public class FactorAttribute : MonoBehaviour
    {
        [SerializeField] RectTransform foreground;
        [SerializeField] TMP_Text label;
        [SerializeField] TMP_Text value;

        public void UpdateValue(float newValue, float valueMax)
        {
            // Example: 42 of 100 gives 0.42; 150 clamps to 1, and -1 clamps to 0.
            newValue = Mathf.Clamp01(newValue / valueMax);

            LeanTween.value(foreground.gameObject, 0f, newValue, 1.5f).setEase(LeanTweenType.easeSpring)
                .setOnUpdate(val =>
                {
                    foreground.anchorMax = new Vector2(val, 1f);
                    // The text is rescaled to the original range with two decimals, so 0.42 reads
                    // 42.00.
                    value.text = (val * valueMax).ToString("F2");
                });
        }

        public void UpdateLabel(string attributeName)
        {
            label.text = attributeName;
        }
    }
}
