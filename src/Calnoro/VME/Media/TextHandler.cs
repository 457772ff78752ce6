using System.Collections;
using UnityEngine;

namespace Calnoro.VME.Media
{
    public class TextHandler : TouchableObject
    {
        TextDisplayManager _tdm;
        [TextArea(1,10)] public string title;
        [TextArea(5, 10)] public string description;

        protected override void Start()
        {
            base.Start();
            StartCoroutine(LateStart(1));
        }

        void Update()
        {
        }

        /// <summary>
        /// _tdm is only found one second after Start; until then, or with no manager in the scene,
        /// OnFocus and OnFocusLost do nothing.
        /// </summary>
        IEnumerator LateStart(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            _tdm = FindObjectOfType<TextDisplayManager>();
        }

        internal override void OnFocus()
        {
            if (!_tdm)
            {
                return;
            }
            _tdm.OnFocus(this);
        }

        internal override void OnFocusLost()
        {
            if (!_tdm)
            {
                return;
            }
            _tdm.OnFocusLost();
        }
    }
}
