using MivoRia.DataPod;
using UnityEngine;

namespace MivoRia.Data
{
    /// <summary>
    /// Same menu path and order as IndicatorGroup's asset menu.
    /// </summary>
    [CreateAssetMenu(fileName = "IndicatorGroup", menuName = "Calnoro/MivoRia/IndicatorGroup", order = 2)]
    public class IndicatorMenuItem : ScriptableObject
    {
        [SerializeField] private string indicator = null;
        [SerializeField] private string label = null;
    }
}
