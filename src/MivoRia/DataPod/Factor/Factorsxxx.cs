/*
 * Declares an empty serializable ScriptableObject type with no fields or asset menu entry.
 */
using ChartAndGraph;
using UnityEngine;

namespace MivoRia.DataPod.Factor
{
    [System.Serializable]
    public class Factorsxxx : ScriptableObject
    {
    }
}
