/*
 * Shows one indicator group for the current country: a button for each indicator and a line chart
 * of the chosen one, or a placeholder when there is nothing to plot. IndicatorDataPod sets
 * indicatorGroup and calls OnFocus, which resets the chart, rebuilds the buttons and loads the
 * group's first indicator; a button click calls LoadIndicator. LoadGraphData gets the series from
 * IndicatorInstance.GetGraphData, sets the vertical range either from the data or from the
 * Indicator asset's fixed settings, and adds the points in one batch.
 */
using MivoRia.Country;
using MivoRia.Data;
using ChartAndGraph;
using Calnoro.Graph;
using Calnoro.VME.Player;
using TMPro;
using UnityEngine;

namespace MivoRia.DataPod.Indicator
{
    public class IndicatorDataCanvas : MonoBehaviour
    {
        [SerializeField] private TMP_Text indicatorGroupTitle;
        [SerializeField] private TMP_Text indicatorDescription;
        [SerializeField] private TMP_Text yAxisLabel;
        [SerializeField] private TMP_Text xAxisLabel;
        [SerializeField] private GameObject graphContainer;
        [SerializeField] private CanvasGroup graphCanvasGroup;
        [SerializeField] private GameObject nographContainer;
        [SerializeField] private GameObject indicatorButtonPrefab;
        [SerializeField] private GameObject indicatorButtonsContainer;
        [SerializeField] private GraphChartBase graph;
        [SerializeField] private VerticalAxis verticalAxis;
        [SerializeField] private HorizontalAxis horizontalAxis;
        /// <summary>
        /// Last series built by LoadGraphData, replaced on each load.
        /// </summary>
        public GraphData graphData;

        public global::MivoRia.Country.Country currentCountry;
        public IndicatorGroup indicatorGroup;

        private void Start()
        {
            // Hidden from its first frame until a pod focuses it; the country comes from
            // PlayerData when set, else from the scene's CountryDataManager.
            gameObject.SetActive(false);
            if (PlayerData.Instance.currentCountry)
            {
                currentCountry = PlayerData.Instance.currentCountry;
            }
            else
            {
                currentCountry = FindObjectOfType<CountryDataManager>().currentCountry;
            }

            ResetContainers();
        }

        private void InitValues()
        {
            // Buttons are rebuilt in group order, and each gets this canvas and its indicator
            // before UpdateLabel reads the name.
            ClearIndicatorButtons();

            foreach (var indicator in indicatorGroup.indicators)
            {
                var indicatorButton = SpawnIndicatorButton().GetComponent<IndicatorButton>();
                indicatorButton.idc = this;
                indicatorButton.indicator = indicator;
                indicatorButton.UpdateLabel();
            }
        }

        public void ClearIndicatorButtons()
        {
            // Destroy is deferred to the end of the frame, so the old buttons sit beside the new
            // ones until then.
            for (int i = indicatorButtonsContainer.transform.childCount - 1; i >= 0; i--)
                Destroy(indicatorButtonsContainer.transform.GetChild(i).gameObject);
        }

        public GameObject SpawnIndicatorButton()
        {
            return Instantiate(indicatorButtonPrefab, indicatorButtonsContainer.transform);
        }

        public void OnFocus()
        {
            // The chart is cleared before the title and buttons change and the first indicator
            // loads, so the panel doesn't open on the previous group's points.
            ResetContainers();
            InitValues();
            gameObject.SetActive(true);

            indicatorGroupTitle.text = currentCountry.countryName + ": " + indicatorGroup.name;
            // With no chart assigned or an empty group, the placeholder is shown instead.
            if (graph != null && indicatorGroup.indicators.Length > 0)
            {
                LoadIndicator(indicatorGroup.indicators[0]);
            }
            else
            {
                HideGraph();
            }
        }

        public void OnFocusLost()
        {
            gameObject.SetActive(false);
        }

        public void LoadIndicator(global::MivoRia.Data.Indicator indicator)
        {
            // Resetting first means a failed load leaves none of the previous indicator's points
            // behind the placeholder.
            ResetContainers();
            if (LoadGraphData(indicator))
            {
                ShowGraph();
            }
            else
            {
                HideGraph();
            }
        }

        /// <summary>
        /// Returns false without touching the chart for a null indicator or an empty series; a
        /// country with no entry for indicator.apiName makes the lookup throw.
        /// </summary>
        private bool LoadGraphData(global::MivoRia.Data.Indicator indicator)
        {
            if (indicator == null)
            {
                return false;
            }
            graphData = currentCountry.indicators[indicator.apiName].GetGraphData();

            if (graphData.series[0].values.Length == 0)
            {
                return false;
            }

            graph.DataSource.StartBatch();
            // The category name must match the one on the chart and the one ResetContainers and
            // HideGraph clear.
            graph.DataSource.ClearCategory("Player 1");

            // Magic scale takes the view from the data: the smallest and largest values, after the
            // divisor, are widened outward to multiples of yAxisUnitsPerDivision.
            if (indicator.yAxisMagicScale)
            {
                if (indicator.yAxisUnitsPerDivision == 0f)
                {
                    // Only logs; the code goes on with the zero step.
                    Debug.LogError("yAxisUnitsPerDivision needs to be non-zero value");
                }

                // Scale based on values start and finish.
                var maxYValue = -1f;
                var minYValue = -1f;
                var currentYValue = graphData.series[0].values[0].y;
                
                // A divisor of 1 or less leaves values unchanged; the plotting loop applies the
                // same test, so bounds and points share one scale.
                if (indicator.yAxisDivisor > 1)
                {
                    currentYValue /= indicator.yAxisDivisor;
                }
                
                maxYValue = currentYValue;
                minYValue = currentYValue;

                // Starts at 1 because the first value already seeded min and max.
                for (int i = 1; i < graphData.series[0].values.Length; i++)
                {
                    currentYValue = graphData.series[0].values[i].y;
                    
                    if (indicator.yAxisDivisor > 1)
                    {
                        currentYValue /= indicator.yAxisDivisor;
                    }

                    maxYValue = Mathf.Max(currentYValue, maxYValue);
                    minYValue = Mathf.Min(currentYValue, minYValue);
                }

                // Float % keeps the sign of the dividend, so the remainder is brought into 0..step
                // and a negative min rounds down too, keeping the lowest point in view.
                var low = (minYValue % indicator.yAxisUnitsPerDivision + indicator.yAxisUnitsPerDivision) % indicator.yAxisUnitsPerDivision;
                // Example with step 10: a min of 23 gives low 3 and boundMin 20; a min of -3 gives
                // (-3 + 10) % 10 = 7 and boundMin -10.
                var boundMin = minYValue - low;
                // The max is rounded down to a step and then raised one full step: 47 gives 40 +
                // 10 = 50, and an exact 40 also gives 50.
                var high = maxYValue % indicator.yAxisUnitsPerDivision;
                var boundMax = maxYValue - high;
                boundMax += indicator.yAxisUnitsPerDivision;

                // Automatic view is off so the computed origin and size are kept.
                graph.ScrollableData.AutomaticVerticallView = false;
                graph.ScrollableData.VerticalViewOrigin = boundMin;
                graph.ScrollableData.VerticalViewSize = boundMax - boundMin;

                // A span of more than ten steps switches to ten equal divisions: span 150 with
                // step 10 would be 15 lines, so Total becomes 10, while span 30 keeps a line every
                // 10 units.
                if ((((boundMax - boundMin) / indicator.yAxisUnitsPerDivision) > 10))
                {
                    verticalAxis.MainDivisions.Messure =
                        ChartDivisionInfo.DivisionMessure.TotalDivisions;
                    verticalAxis.MainDivisions.Total = 10;
                }
                else
                {
                    verticalAxis.MainDivisions.Messure =
                        ChartDivisionInfo.DivisionMessure.DataUnits;
                    verticalAxis.MainDivisions.UnitsPerDivision = indicator.yAxisUnitsPerDivision;
                }
            }
            else // scale by standard amounts
            {
                // Fixed scale uses every setting from the Indicator asset as stored, including
                // whether the chart picks its own vertical range.
                graph.ScrollableData.AutomaticVerticallView = indicator.yAxisAutoScale;
                graph.ScrollableData.VerticalViewOrigin = indicator.yAxisViewOrigin;
                graph.ScrollableData.VerticalViewSize = indicator.yAxisViewSize;

                verticalAxis.MainDivisions.Messure = indicator.yAxisDivisionMethod;
                verticalAxis.MainDivisions.UnitsPerDivision = indicator.yAxisUnitsPerDivision;
                verticalAxis.MainDivisions.Total = indicator.yAxisTotalDivisions;
            }

            for (int i = 0; i < graphData.series[0].values.Length; i++)
            {
                // x is GetGraphData's default, the Unix seconds of each detail's date.
                var pointKey = graphData.series[0].values[i].x;
                var pointVal = graphData.series[0].values[i].y;

                if (indicator.yAxisDivisor > 1)
                {
                    pointVal /= indicator.yAxisDivisor;
                }
                
                graph.DataSource.AddPointToCategory("Player 1", pointKey, pointVal, -1);
            }

            graph.DataSource.EndBatch();

            // Labels are set only on success, so after a failed load they keep the previous
            // indicator's text.
            indicatorDescription.text = indicator.indicatorName + ": " + indicator.description;
            yAxisLabel.text = indicator.unit;
            xAxisLabel.text = "Year";
            return true;
        }

        private void ResetContainers()
        {
            // Leaves both the chart and the placeholder hidden with no points; LoadIndicator then
            // calls ShowGraph or HideGraph.
            graphCanvasGroup.alpha = 0f;
            graphContainer.SetActive(false);
            graph.DataSource.StartBatch();
            graph.DataSource.ClearCategory("Player 1");
            graph.DataSource.EndBatch();
            nographContainer.SetActive(false);
        }

        private void ShowGraph()
        {
            nographContainer.SetActive(false);
            // Alpha is reset before activation so the chart fades in from transparent over 1.5
            // seconds.
            graphCanvasGroup.alpha = 0f;
            graphContainer.SetActive(true);
            LeanTween.alphaCanvas(graphCanvasGroup, 1f, 1.5f);
        }

        private void HideGraph()
        {
            graphCanvasGroup.alpha = 0f;
            // The points are cleared as well as the chart hidden, so none remain when the
            // placeholder shows.
            graph.DataSource.StartBatch();
            graph.DataSource.ClearCategory("Player 1");
            graph.DataSource.EndBatch();
            graphContainer.SetActive(false);
            nographContainer.SetActive(true);
        }
    }
}
