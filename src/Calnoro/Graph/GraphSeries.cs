using System;
using UnityEngine;

namespace Calnoro.Graph
{
    /// <summary>
    /// One named line of points, x along the horizontal axis and y up.
    /// </summary>
    [Serializable]
    public class GraphSeries
    {
        public string seriesName;
        public Vector2[] values = new Vector2[0];
    }
}
