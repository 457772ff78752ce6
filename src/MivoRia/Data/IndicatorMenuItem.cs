using MivoRia.DataPod;
using UnityEngine;

namespace MivoRia.Data
{
    /// <summary>
    /// Its own asset menu entry, in the same order as IndicatorGroup's.
    /// </summary>
    [CreateAssetMenu(fileName = "IndicatorGroup", menuName = "Calnoro/MivoRia/IndicatorMenuItem", order = 2)]
    public class IndicatorMenuItem : ScriptableObject
    {
        [SerializeField] private string indicator = null;
        [SerializeField] private string label = null;
    }
}
