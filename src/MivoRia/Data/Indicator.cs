/*
 * Asset describing one indicator: display name, the apiName key under which a country stores its
 * series, description, unit, and the y-axis settings IndicatorDataCanvas applies when charting it.
 */
using UnityEngine;

namespace MivoRia.Data
{
    [CreateAssetMenu(fileName = "Indicator", menuName = "Calnoro/MivoRia/Indicator", order = 3)]
    public class Indicator : ScriptableObject
    {
        public string indicatorName;
        public string apiName;
        public string description;
        public string unit;
        public float yAxisViewOrigin;
        public ChartAndGraph.ChartDivisionInfo.DivisionMessure yAxisDivisionMethod;
        public float yAxisUnitsPerDivision;
        public bool yAxisMagicScale;
        public bool yAxisAutoScale = true;
        public float yAxisViewSize = 100f;
        public float yAxisDivisor = 1f;
        public int yAxisTotalDivisions = 10;
    }
}
