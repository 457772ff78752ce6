/*
 * Asset naming a factor by int id, the key into a country's factor scores, and listing its
 * attributes.
 */
using MivoRia.Data;
using ChartAndGraph;
using UnityEngine;

namespace MivoRia.DataPod.Factor
{
    [CreateAssetMenu(fileName = "Factor", menuName = "Calnoro/MivoRia/Factor", order = 4)]
    public class Factor : ScriptableObject
    {
        public int id;
        public Attribute[] attributes;
    }
}
