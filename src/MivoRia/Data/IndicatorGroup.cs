/*
 * Asset listing the indicators one indicator pod offers as buttons, the first loaded by default.
 */
using UnityEngine;

namespace MivoRia.Data
{
    [CreateAssetMenu(fileName = "IndicatorGroup", menuName = "Calnoro/MivoRia/IndicatorGroup", order = 2)]
    public class IndicatorGroup : ScriptableObject
    {
        public Indicator[] indicators;
    }
}
