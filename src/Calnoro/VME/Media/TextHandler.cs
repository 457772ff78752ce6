using System.Collections;
using UnityEngine;

namespace Calnoro.VME.Media
{
    public class TextHandler : TouchableObject
    {
        TextDisplayManager _tdm;
        [TextArea(1,10)] public string title;
        [TextArea(5, 10)] public string description;

        private void Start()
        {
            StartCoroutine(LateStart(1));
        }

        void Update()
        {
        }

        /// <summary>
        /// _tdm is only found one second after Start, so OnFocus and OnFocusLost need that delay to
        /// have passed first.
        /// </summary>
        IEnumerator LateStart(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            _tdm = FindObjectOfType<TextDisplayManager>();
        }

        internal override void OnFocus()
        {
            _tdm.OnFocus(this);
        }

        internal override void OnFocusLost()
        {
            _tdm.OnFocusLost();
        }
    }
}
