/*
 * One button in the indicator list. IndicatorDataCanvas sets idc and indicator and then calls
 * UpdateLabel; a click asks that canvas to load the button's indicator.
 */
using MivoRia.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MivoRia.DataPod.Indicator
{
    public class IndicatorButton : MonoBehaviour
    {
        public IndicatorDataCanvas idc;
        public global::MivoRia.Data.Indicator indicator;

        [SerializeField] private Button button;
        [SerializeField] private TMP_Text text;


        private void Start()
        {
            // The listener is added once, when the spawned button starts.
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            idc.LoadIndicator(indicator);
        }

        public void UpdateLabel()
        {
            text.text = indicator.indicatorName;
        }
    }
}
