using UnityEngine;

namespace Calnoro.Graph
{
    /// <summary>
    /// The series that a GraphPlotter draws, one line each.
    /// </summary>
    [CreateAssetMenu(fileName = "GraphData", menuName = "Calnoro/Graph/GraphData")]
    public class GraphData : ScriptableObject
    {
        public GraphSeries[] series = new GraphSeries[0];
    }
}
