/*
 * Asset identifying one attribute by an int id, which keys a country's attribute scores.
 */
using ChartAndGraph;
using UnityEngine;

namespace MivoRia.DataPod.Factor
{
    [CreateAssetMenu(fileName = "Attribute", menuName = "Calnoro/MivoRia/Attribute", order = 5)]
    public class Attribute : ScriptableObject
    {
        public int id;
    }
}
