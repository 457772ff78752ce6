/*
 * Pod bound to one Factor asset that opens the shared factor panel. On focus it hands its factor
 * to the FactorDataCanvas found in the scene and calls its OnFocus; losing focus hides that panel.
 */
using System;
using MivoRia.Country;
using MivoRia.Data;
using Calnoro.VME.Media;
using TMPro;
using UnityEngine;

namespace MivoRia.DataPod.Factor
{
    class FactorDataPod : DataPod
    {
        FactorDataCanvas _fdc;
        [SerializeField] private MivoRia.DataPod.Factor.Factor factor;

        private void Awake()
        {
            // Every factor pod finds the same first canvas, so they share one panel.
            _fdc = FindObjectOfType<FactorDataCanvas>();
            // The pod's label is its factor asset's name in upper case.
            label.text = factor.name.ToUpper();
        }

        internal override void OnFocus()
        {
            // With no factor set, the error is logged and the canvas opens with whatever factor it
            // held before.
            if (factor != null)
            {
                _fdc.factor = factor;
            }
            else
            {
                Debug.LogError("No indicator group set");
            }
            _fdc.OnFocus();
        }

        internal override void OnFocusLost()
        {
            _fdc.OnFocusLost();
        }
    }
}
