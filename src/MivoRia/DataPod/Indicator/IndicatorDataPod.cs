/*
 * Pod bound to one IndicatorGroup asset that opens the shared indicator panel. On focus it hands
 * its group to the IndicatorDataCanvas found in the scene and calls its OnFocus; losing focus
 * hides that panel.
 */
using System;
using MivoRia.Country;
using MivoRia.Data;
using Calnoro.VME.Media;
using TMPro;
using UnityEngine;

namespace MivoRia.DataPod.Indicator
{
    class IndicatorDataPod : DataPod
    {
        IndicatorDataCanvas _idc;
        [SerializeField] private IndicatorGroup indicatorGroup;

        private void Awake()
        {
            // Every indicator pod finds the same first canvas, so they share one panel.
            _idc = FindObjectOfType<IndicatorDataCanvas>();
            label.text = indicatorGroup.name.ToUpper();
        }

        internal override void OnFocus()
        {
            // With no group set, the error is logged and the canvas opens with the group it held
            // before.
            if (indicatorGroup != null)
            {
                _idc.indicatorGroup = indicatorGroup;
            }
            else
            {
                Debug.LogError("No indicator group set");
            }
            _idc.OnFocus();
        }

        internal override void OnFocusLost()
        {
            _idc.OnFocusLost();
        }
    }
}
