// Plain stand-in for Graph and Chart (ChartAndGraph): charts keep their categories, data and view settings, and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartAndGraph
{
    public class ChartDynamicMaterial
    {
        /// <summary>
        /// The material and both colours are dropped, while ChartAndGraph keeps them for the
        /// normal, hover and selected looks.
        /// </summary>
        public ChartDynamicMaterial(Material normal, Color hover, Color selected)
        {
        }
    }

    [Serializable]
    public class ChartDivisionInfo
    {
        public enum DivisionMessure
        {
            TotalDivisions,
            DataUnits
        }

        public DivisionMessure Messure = DivisionMessure.TotalDivisions;
        public int Total = 3;
        public float UnitsPerDivision = 1f;
    }

    public abstract class AxisBase : MonoBehaviour
    {
        public ChartDivisionInfo MainDivisions = new ChartDivisionInfo();
    }

    public class VerticalAxis : AxisBase
    {
    }

    public class HorizontalAxis : AxisBase
    {
    }

    // Points per category, in the order they were added; a category is made on first use.
    public class CategoryData<T>
    {
        public readonly Dictionary<string, List<T>> Categories = new Dictionary<string, List<T>>();
        /// <summary>
        /// Both batch calls do nothing, so each added point takes effect at once. In ChartAndGraph
        /// the chart waits for EndBatch before it rebuilds.
        /// </summary>
        public void StartBatch()
        {
        }

        public void EndBatch()
        {
        }
        public void ClearCategory(string category) => Points(category).Clear();

        public List<T> Points(string category)
        {
            if (!Categories.TryGetValue(category, out var list))
            {
                Categories[category] = list = new List<T>();
            }
            return list;
        }
    }

    public class CandleChartData : CategoryData<CandleChartData.CandleValue>
    {
        public struct CandleValue
        {
            public double Open, High, Low, Close, Start, Duration;

            public CandleValue(double open, double high, double low, double close, double start, double duration)
            {
                Open = open;
                High = high;
                Low = low;
                Close = close;
                Start = start;
                Duration = duration;
            }

            public override string ToString() => $"x {Start:F2} (+{Duration:F2}) open {Open:F2} high {High:F2} low {Low:F2} close {Close:F2}";
        }

        public void AddCandleToCategory(string category, CandleValue candle, float autoScrollSlideTime = 0f) => Points(category).Add(candle);
    }

    public class GraphChartData : CategoryData<(double x, double y)>
    {
        /// <summary>
        /// pointSize is ignored and only x and y are kept, while ChartAndGraph draws each point at
        /// the given size.
        /// </summary>
        public void AddPointToCategory(string category, double x, double y, double pointSize) => Points(category).Add((x, y));
    }

    public class ScrollableViewData
    {
        public bool AutomaticVerticallView = true;
        public double VerticalViewOrigin;
        public double VerticalViewSize = 100;
    }

    public class PyramidCategory
    {
        public string Name;
        public float HeightRatio;
    }

    public class PyramidData
    {
        public readonly List<PyramidCategory> Categories = new List<PyramidCategory>();

        /// <summary>
        /// Only the name and height ratio are kept. ChartAndGraph uses the material, title, text,
        /// image and shape arguments to draw the slice, but they are dropped here.
        /// </summary>
        public void AddCategory(string category, ChartDynamicMaterial material, string title, string text, Sprite image, float alpha, float heightRatio, float leftSlope, float rightSlope, float positionBlend, float scale, float shiftX, float shiftY)
        {
            if (Categories.Exists(c => c.Name == category))
            {
                throw new ArgumentException("A category named " + category + " already exists");
            }
            Categories.Add(new PyramidCategory { Name = category, HeightRatio = heightRatio });
        }

        public void SetCategoryHeightRatio(string category, float heightRatio) =>
            (Categories.Find(c => c.Name == category) ?? throw new ArgumentException("No category named " + category)).HeightRatio = heightRatio;
    }

    public class PyramidChart : MonoBehaviour
    {
        public PyramidData DataSource { get; } = new PyramidData();
    }

    public class CandleChart : MonoBehaviour
    {
        public CandleChartData DataSource { get; } = new CandleChartData();
    }

    public class GraphChartBase : MonoBehaviour
    {
        public GraphChartData DataSource { get; } = new GraphChartData();
        public ScrollableViewData ScrollableData { get; } = new ScrollableViewData();
    }

    // Marks a bar with its category and group.
    public class BarInfo : MonoBehaviour
    {
        public string Category;
        public string Group;
    }

    public class ChartMaterialController : MonoBehaviour
    {
        public bool Selected;

        // The selection state last applied by Refresh (what the bar shows).
        public bool ShownSelected { get; private set; }

        public void Refresh() => ShownSelected = Selected;
    }
}
