/*
 * Draws a line chart of every series in graphData with the Shapes immediate-mode API, in play mode
 * and, when renderInEdit is on, in the editor. Update copies the scale settings, derives the
 * custom axis bounds and advances the animation clock. DrawShapes then draws the chart for each
 * camera. SetupAxis comes first because it updates lowestValue and customRangeVector, which every
 * point mapping and tick spacing reads. Each series is then mapped into local space, cut off at
 * currentXMax and eased toward the next point when animating, drawn in a colour from a fixed-seed
 * random sequence, and labelled at its last drawn point.
 */
using System.Collections;
using UnityEngine;
using Shapes;

namespace Calnoro.Graph
{
    /// <summary>
    /// Using the Shapes library, this class plots a graph on a 2D grid
    /// </summary>
    [ExecuteAlways]
    public class GraphPlotter : ImmediateModeShapeDrawer
    {
        #region Attributes
        /// <summary>
        /// Toggles the rendering in Edit mode
        /// </summary>
        [Header("General")]
        [SerializeField] private bool renderInEdit = true;

        /// <summary>
        /// Scales the entire graph by modifying the object scale
        /// </summary>
        [SerializeField]
        [Range(0.2f, 100f)]
        private float overallScale = 1f;
        /// <summary>
        /// Every line thickness is divided by this, so an axisThickness of 0.6 is drawn at 0.06.
        /// </summary>
        private float thicknessAdjustment = 10f;

        /// <summary>
        /// Scales the X axis by modifying X values of the positional vectors
        /// </summary>
        [Range(0.1f, 10f)]
        public float scaleX = 1f;

        /// <summary>
        /// Scales the Y axis by modifying Y values of the positional vectors
        /// </summary>
        [Range(0.1f, 10f)]
        public float scaleY = 1f;

        /// <summary>
        /// Offsets the X and Y axis by the amount defined in the x and y of the vector
        /// </summary>
        [Header("Graph")]
        [SerializeField]
        private Vector2 positionOffset;

        // Stores the scale
        private float scaleXGlobal;
        /// <summary>
        /// Both copies are written only by SetScale, which skips a zero scale, so they keep the
        /// last nonzero values. All point, tick and label positions multiply by them instead of
        /// reading scaleX and scaleY directly.
        /// </summary>
        private float scaleYGlobal;

        // stores lowest value from dataset
        private Vector2 lowestValue;

        #region Axis
        /// <summary>
        /// Header for all axis related variables
        /// </summary>
        [Header("Axis")]
        [SerializeField]
        private bool axisOn = true;

        /// <summary>
        /// When on, points are shifted so that lowestValue sits at the origin, and both axes are
        /// drawn as one L-shaped line from the origin. When off, each axis is a separate segment
        /// from its min to its max, and points are mapped through the custom range or used raw.
        /// </summary>
        [SerializeField]
        private bool drawNormalGraph = true;

        /// <summary>
        /// Enables UpdateCustomRange each frame. GetAxisRange then takes the axis ends from
        /// customMin/customMax instead of from the data extremes.
        /// </summary>
        [SerializeField]
        private bool useCustomRange;

        /// <summary>
        /// Axis extent in local units before scaling. With useNegativeX or useNegativeY, the axis
        /// spans from minus this value to plus it. The Range limits apply only in the inspector.
        /// </summary>
        [Range(-20f, 20f)]
        public float customXRange = 2f;
        [Range(-20f, 20f)]
        public float customYRange = 2f;
        /// <summary>
        /// Data units per unscaled local unit on each axis, rebuilt by SetCustomRangeVector on
        /// every draw. It divides the data in GeneratePlotPointValue and the tick spacing in
        /// GetIncrementAmount.
        /// </summary>
        private Vector2 customRangeVector;

        [SerializeField]
        private bool useNegativeX;
        [SerializeField]
        private bool useNegativeY;

        /// <summary>
        /// Written only by UpdateCustomRange, so these stay 0 unless useCustomRange has been on for
        /// at least one Update. At 0, the title and axis labels sit at the origin.
        /// </summary>
        private float customMaxX;
        private float customMaxY;
        private float customMinX;
        private float customMinY;

        /// <summary>
        /// Full scaled length of each axis from min to max vector, set by GetAxisRange. Only the x
        /// component of xLength and the y component of yLength are read.
        /// </summary>
        private Vector2 xLength;
        private Vector2 yLength;

        #region Title
        [SerializeField]
        private bool showTitle = true;

        [SerializeField]
        private Vector2 titleFontOffset = new(-0.29f, -0.52f);

        [SerializeField]
        private float titleFontSize = 6f;

        [SerializeField]
        private Color titleColor = Color.black;
        #endregion // Title

        #region Axis Params
        [SerializeField]
        private float axisThickness = 0.6f;

        [SerializeField]
        private bool showAxisLabels = true;

        [SerializeField]
        private string xAxisName = "X";

        [SerializeField]
        private Vector2 axisFontOffsetX = new(0.24f, -0.79f);

        [SerializeField]
        private Vector2 axisFontOffsetY = new(0.15f, 0.6f);

        [SerializeField]
        private float axisFontSize = 3.76f;

        [SerializeField]
        private Color xAxisNameColor = Color.black;

        [SerializeField]
        private string yAxisName = "Y";

        [SerializeField]
        private Color yAxisNameColor = Color.black;

        [SerializeField]
        private Color axisColor = Color.black;
        #endregion // Axis Params

        #endregion // Axis

        #region Markings
        [SerializeField]
        private bool showAxisMarkers = true;

        /// <summary>
        /// Gap between major ticks in data units. GetIncrementAmount turns it into a local step,
        /// while the tick labels still advance by this raw amount.
        /// </summary>
        [Range(1f, 100f)]
        [SerializeField]
        private float majorPosX = 5f;

        [SerializeField]
        private float xUnitValueFontSize = 1f;

        /// <summary>
        /// Header for all grid markings
        /// </summary>
        [Header("Grid Units")]
        [SerializeField]
        private bool drawXUnitValues;

        [Range(1f, 100f)]
        [SerializeField]
        private float majorPosY = 5f;

        [SerializeField]
        private float yUnitValueFontSize = 1f;

        [SerializeField]
        private bool drawYUnitValues;

        [SerializeField]
        private Color xUnitValueColor = Color.black;
        [SerializeField]
        private Color yUnitValueColor = Color.black;

        [SerializeField]
        private bool enableMajorGridUnitX;

        /// <summary>
        /// Shifts the X tick value text vertically from the X axis line. The Y counterpart shifts
        /// horizontally from the Y axis.
        /// </summary>
        [SerializeField]
        private float xUnitValueFontOffset;

        [SerializeField]
        private bool enableMajorGridUnitY;

        [SerializeField]
        private float yUnitValueFontOffset;

        [Range(1f, 100f)]
        [SerializeField]
        private float minorPosX = 1f;

        [Range(1f, 100f)]
        [SerializeField]
        private float minorPosY = 1f;

        [SerializeField]
        private bool enableMinorGridUnitX;

        [SerializeField]
        private bool enableMinorGridUnitY;

        #region Minor Units
        [SerializeField]
        private float minorUnitMarkingSize = 0.1f;

        [SerializeField]
        private float minorUnitThickness = 0.1f;

        [SerializeField]
        private Color minorUnitColor = Color.black;
        #endregion // Minor Units

        #region Major Units
        [SerializeField]
        private float majorUnitMarkingSize = 0.2f;

        [SerializeField]
        private float majorUnitThickness = 0.2f;

        [SerializeField]
        private Color majorUnitColor = Color.black;
        #endregion // Major Units

        /// <summary>
        /// Multiplies the tick length. X ticks grow upward by majorUnitMarkingSize * scaleYGlobal *
        /// xUnitSize, and Y ticks grow to the right.
        /// </summary>
        [SerializeField]
        private float xUnitSize = 1f;

        [SerializeField]
        private float yUnitSize = 1f;

        #endregion // Markings

        #region Series Lines
        /// <summary>
        /// Optional palette. When null, each series gets a random RGB colour instead of a random
        /// palette entry.
        /// </summary>
        [SerializeField]
        private ColorPalette lineColour;
        /// <summary>
        /// Colour picked by the latest DrawSeriesLine call. DrawSeriesLabel reuses it, so the disc
        /// and name match the line only because the label is drawn right after its line.
        /// </summary>
        private Color chosenColour;

        /// <summary>
        /// Header for all attributes relating to the line on the graph
        /// </summary>
        [Header("Lines")]
        [SerializeField]
        private float thickness = 0.05f;
        #endregion // Series Lines

        #region Labels
        /// <summary>
        /// Header for attributes relating to the labels
        /// </summary>
        [Header("Labels")]
        [SerializeField]
        private bool enableSeriesLabels = true;

        [SerializeField]
        private bool enableLabelDisc = true;

        [SerializeField]
        private bool enableSeriesValue = true;

        [SerializeField]
        private bool enableSeriesName = true;

        /// <summary>
        /// Offset from the last drawn point of a series to the value disc and its text.
        /// </summary>
        [SerializeField]
        private Vector2 discOffset;

        [SerializeField]
        private float discRadius = 0.125f;

        [SerializeField]
        private float discFontSize = 1.5f;

        [SerializeField]
        private Color discFontColor = Color.white;

        /// <summary>
        /// Offset from the last drawn point to the series name. It is multiplied by scaleXGlobal
        /// and scaleYGlobal, unlike discOffset.
        /// </summary>
        [SerializeField]
        private Vector2 countryLabelOffset = new(0.3f, 0f);

        [SerializeField]
        private float countryLabelFontSize = 2.5f;
        #endregion // Labels

        #region Animation

        /// <summary>
        /// Header for animation attributes
        /// </summary>
        [Header("Animation")]
        [SerializeField]
        private bool animate;

        /// <summary>
        /// Seconds spent growing each segment. The same value divides timeLeft to give the
        /// interpolation factor.
        /// </summary>
        [SerializeField]
        private float timePerValue = 2f;

        /// <summary>
        /// Seconds the fully grown chart is held before InitGraphForAnimation restarts it, counted
        /// with scaled time by WaitForSeconds.
        /// </summary>
        [SerializeField]
        private float resetDelay = 10f;


        /// <summary>
        /// Set for the whole reset delay, so the clamped timer, which re-enters its branch every
        /// frame, starts only one TriggerReset coroutine.
        /// </summary>
        private bool resetTriggered;

        /// <summary>
        /// Index of the point the growing tip is heading for. Points before it are drawn in full,
        /// so the line has at most currentXMax + 1 points.
        /// </summary>
        private int currentXMax = 1;
        /// <summary>
        /// Upper bound for currentXMax. It is fixed here and does not follow the length of any
        /// series.
        /// </summary>
        private int max = 5;

        #endregion // Animation

        #region Data

        /// <summary>
        /// Header for Graph Data files
        /// </summary>
        [Header("Data")]
        public GraphData graphData;

        /// <summary>
        /// Remembers that the missing-data error has already been logged, so GraphDataCheck reports
        /// it once rather than every frame.
        /// </summary>
        private bool noGraphData;

        private readonly float xDataRange;
        private readonly float yDataRange;

        /// <summary>
        /// Data range divided by scaled axis length, set at the end of GetAxisRange.
        /// SetCustomRangeVector turns it into customRangeVector.
        /// </summary>
        private float axisScaleX;
        private float axisScaleY;

        #endregion // Data

        // Time that is left in current animation state
        private float timeLeft;
        #endregion // Attributes

        #region Unity_Functions

        #region Starting_Functions

        private void Start()
        {
            // In play mode and in the editor with renderInEdit on, the same two steps run. With
            // renderInEdit off, edit mode skips initialisation entirely.
            if (Application.IsPlaying(gameObject))
            {
                GetLowestValuePosition();
                InitGraphForAnimation();
            }
            else if (renderInEdit)
            {
                GetLowestValuePosition();
                InitGraphForAnimation();
            }
        }

        public void GetLowestValuePosition()
        {
            // Requires graphData with at least one series holding at least one value. A null
            // graphData or an empty array throws here, since Start runs without GraphDataCheck.
            lowestValue = new Vector2(graphData.series[0].values[0].x, graphData.series[0].values[0].y);
        }

        #endregion // Starting_Functions

        #region Update_Functions

        private void Update()
        {
            // Same steps in both branches. SetScale runs before UpdateCustomRange, and the
            // animation clock runs last.
            if (Application.IsPlaying(gameObject))
            {
                SetScale();
                if (useCustomRange)
                {
                    UpdateCustomRange();
                }
                AnimatorTimer();
            }
            else if (renderInEdit)
            {
                SetScale();
                if (useCustomRange)
                {
                    UpdateCustomRange();
                }
                AnimatorTimer();
            }
        }

        private void AnimatorTimer()
        {
            if (animate)
            {
                // Counts down with frame time. When timeLeft reaches 0, the next point becomes the
                // tip target.
                timeLeft -= Time.deltaTime;
                if (timeLeft <= 0)
                {
                    currentXMax++;
                    // Trace with max 5: the step from 5 to 6 is clamped back to 5. timeLeft is not
                    // refilled on that path, so it stays at or below 0 and the tip factor stays at
                    // or above 1 until the reset.
                    if (currentXMax > max)
                    {
                        currentXMax = max;
                        if (!resetTriggered)
                        {
                            // The coroutine holds the complete chart for resetDelay seconds and
                            // then restarts the animation. resetTriggered stops repeat starts
                            // while it waits.
                            StartCoroutine(TriggerReset());
                        }
                    }
                    else
                    {
                        // Each new segment gets a full timePerValue to grow.
                        timeLeft = timePerValue;
                    }
                }
            }
        }

        private void SetScale()
        {
            // The Range attributes guard only the inspector, and code may still assign 0. In that
            // case nothing is copied, and the transform scale is not refreshed on that frame
            // either.
            if (scaleX == 0 || scaleY == 0)
            {
                return;
            }

            scaleXGlobal = scaleX;
            scaleYGlobal = scaleY;
            // overallScale reaches the drawing through transform.localToWorldMatrix, which
            // ProcessGraphCreation sets as Draw.Matrix. Z stays 1.
            gameObject.transform.localScale = new Vector3(overallScale, overallScale, 1);
        }

        private void UpdateCustomRange()
        {
            // A zero range leaves the previous bounds in place, which keeps GetAxisRange from
            // building a zero-length axis.
            if (customXRange == 0 || customYRange == 0)
            {
                return;
            }

            // Example: customXRange 2 gives an X axis from 0 to 2, or from -2 to 2 with
            // useNegativeX.
            customMaxX = customXRange;
            customMaxY = customYRange;

            if (useNegativeX)
            {
                customMinX = -customXRange;
            }
            else
            {
                customMinX = 0;
            }

            if (useNegativeY)
            {
                customMinY = -customYRange;
            }
            else
            {
                customMinY = 0;
            }
        }

        private int GetCurrentYValue(GraphSeries series)
        {
            int yValue;
            if (currentXMax > 1)
            {
                // Once past the first step, the label shows the value at the growing tip's target
                // index, or the last value once the whole series is drawn. Before that, it shows the
                // first value.
                yValue = Mathf.RoundToInt(series.values[Mathf.Min(currentXMax, series.values.Length - 1)].y);
            }
            else
            {
                yValue = Mathf.RoundToInt(series.values[0].y);
            }

            return yValue;
        }

        private IEnumerator TriggerReset()
        {
            resetTriggered = true;
            // The reset flag stays set for the whole wait, so AnimatorTimer cannot queue a second
            // coroutine meanwhile.
            yield return new WaitForSeconds(resetDelay);
            InitGraphForAnimation();
            resetTriggered = false;
        }

        #endregion // Update_Functions
        #endregion // Unity_Functions

        /// <summary>
        /// Resets the timer and current max values for animation
        /// </summary>
        public void InitGraphForAnimation()
        {
            // Returns to the first segment, with points 0 and 1 as line start and tip target.
            currentXMax = 1;
            // Starting at 90% of the period makes the tip begin 10% of the way along. With
            // timePerValue 2, timeLeft is 1.8 and the factor is 1 - 1.8/2 = 0.1.
            timeLeft = timePerValue * 0.9f;
        }

        /// <summary>
        /// Main Draw Function for Shapes Library
        /// </summary>
        public override void DrawShapes(Camera cam)
        {
            // Called by the Shapes drawer for each rendering camera. The edit-mode branch repeats
            // the play-mode step when renderInEdit is on.
            if (Application.IsPlaying(gameObject))
            {
                ProcessGraphCreation(cam);
            }
            else if (renderInEdit)
            {
                ProcessGraphCreation(cam);
            }
        }

        private void ProcessGraphCreation(Camera cam)
        {
            // A missing graphData skips the whole frame, including the axes.
            if (GraphDataCheck())
            {
                using (Draw.Command(cam))
                {
                    // Set the matrix (position, rotation, scale) to using the transform
                    Draw.Matrix = transform.localToWorldMatrix;
                    // Reseeding with a fixed value on every draw makes DrawSeriesLine pick the
                    // same colour for each series every frame. Without it, the colours would
                    // change every frame. Series skipped for having fewer than two points draw no
                    // colour, which shifts the picks of the series after them.
                    Random.InitState(2);

                    // Must run before the loop: it lowers lowestValue and rebuilds
                    // customRangeVector, and both are read when mapping the points below.
                    SetupAxis();

                    foreach (var series in graphData.series)
                    {
                        using var seriesLine = new PolylinePath();
                        int arrayIndex = 0;
                        var previousDataPoint = new Vector2();
                        foreach (var point in series.values)
                        {
                            var dataPoint = new Vector2();

                            if (drawNormalGraph)
                            {
                                // Example: point (12, 7) with lowestValue (2, 3) becomes (10, 4),
                                // so the smallest data sits on the origin.
                                dataPoint = point - lowestValue;
                            }
                            else if (useCustomRange)
                            {
                                // Reached only with drawNormalGraph off. With it on, the custom
                                // range changes the axis ends but not the point mapping.
                                dataPoint = GeneratePlotPointValue(point, customRangeVector);
                            }
                            else
                            {
                                dataPoint = point;
                            }

                            if (animate)
                            {
                                // Trace with currentXMax 2: indices 0 and 1 are added in full,
                                // index 2 becomes the eased tip, and the loop then breaks, leaving
                                // three points.
                                if (arrayIndex < currentXMax || arrayIndex == 0)
                                {
                                    seriesLine.AddPoint((dataPoint + positionOffset) * new Vector2(scaleXGlobal, scaleYGlobal));
                                }
                                else if (arrayIndex == currentXMax)
                                {
                                    // Calculate interpolation factor
                                    var factor = 1 - (timeLeft / timePerValue);

                                    // The growing tip is interpolated between the previous point
                                    // and the current point, both mapped as every other point.
                                    var lerpPoint = Vector2.Lerp(previousDataPoint, dataPoint, factor);
                                    seriesLine.AddPoint((lerpPoint + positionOffset) * new Vector2(scaleXGlobal, scaleYGlobal));
                                }
                                // Stops at the tip, so later points are never visited.
                                // previousDataPoint therefore always holds the mapped point just
                                // before the tip.
                                if (arrayIndex >= currentXMax)
                                {
                                    break;
                                }
                                previousDataPoint = dataPoint;
                                arrayIndex++;
                            }
                            else
                            {
                                // Without animation, every point is added. The component-wise
                                // product turns dataPoint (3, 4) with positionOffset (1, 0) and
                                // scale (2, 1) into (8, 4).
                                seriesLine.AddPoint((dataPoint + positionOffset) * new Vector2(scaleXGlobal, scaleYGlobal));
                            }
                        }

                        // A polyline needs two points. Series with fewer are left without a line,
                        // a label or a colour pick.
                        if (seriesLine.Count > 1)
                        {
                            DrawSeriesLine(seriesLine);
                            if (enableSeriesLabels)
                            {
                                DrawSeriesLabel(series, seriesLine);
                            }
                        }
                    }
                }
            }
        }

        private Vector2 GeneratePlotPointValue(Vector2 value, Vector2 customRangeVector)
        {
            float x, y;

            if (useNegativeX)
            {
                // A two-sided axis is not shifted by the minimum and is halved. Example: value.x
                // 10 with customRangeVector.x 2.5 maps to 10 / 2.5 / 2 = 2.
                x = value.x / customRangeVector.x / 2;
            }
            else
            {
                // A one-sided axis starts at the data minimum. Example: value.x 12 with
                // lowestValue.x 2 and customRangeVector.x 5 maps to 2.
                x = (value.x - lowestValue.x) / customRangeVector.x;

            }
            if (useNegativeY)
            {
                y = value.y / customRangeVector.y / 2;
            }
            else
            {
                y = (value.y - lowestValue.y) / customRangeVector.y;
            }

            return new Vector2(x, y);
        }

        private bool GraphDataCheck()
        {
            if (graphData == null && !noGraphData)
            {
                // The error is logged only on the first frame without data. Once data is assigned,
                // the flag clears, so a later removal logs again.
                noGraphData = true;
                Debug.LogError("No Graph Data assigned in Inspector for " + gameObject.name);
                return false;
            }
            if (graphData == null && noGraphData)
            {
                return false;
            }
            noGraphData = false;
            return true;
        }

        private void DrawSeriesLine(PolylinePath p)
        {
            if (lineColour == null)
            {
                chosenColour = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so any index of a non-empty
                // palette can be picked. An empty colors array has no valid index.
                chosenColour = lineColour.colors[Random.Range(0, lineColour.colors.Length)];
            }
            // Example: thickness 0.05 is drawn at 0.05 / 10 = 0.005.
            Draw.Polyline(p, false, thickness / thicknessAdjustment, chosenColour);
        }

        private void DrawSeriesLabel(GraphSeries series, PolylinePath p)
        {
            string yLabel;
            // LastPoint is the animated tip when animating, so the disc and value follow the
            // growing end of the line.
            var pointPos = p.LastPoint.point + new Vector3(discOffset.x, discOffset.y, 0);

            if (enableLabelDisc)
            {
                Draw.Disc(pointPos, Vector3.forward, discRadius, chosenColour);
            }

            if (enableSeriesValue)
            {
                if (animate)
                {
                    yLabel = GetCurrentYValue(series).ToString();
                }
                else
                {
                    // The static label shows the last value rounded to an int. Count > 1 in the
                    // caller means the series is not empty here.
                    yLabel = Mathf.RoundToInt(series.values[series.values.Length - 1].y).ToString();
                }
                Draw.Text(pointPos, Vector3.forward, yLabel, discFontSize, discFontColor);
            }

            if (enableSeriesName)
            {
                // The name is left-aligned so that it extends away from the line end, in the
                // line's colour.
                Draw.Text(p.LastPoint.point + new Vector3(countryLabelOffset.x * scaleXGlobal, countryLabelOffset.y * scaleYGlobal, 0), Vector3.forward, series.seriesName, TextAlign.Left, countryLabelFontSize, chosenColour);
            }
        }

        /// <summary>
        /// Sets up and draws the X and Y axis
        /// </summary>
        private void SetupAxis()
        {
            if (!axisOn)
            {
                // The plot still maps its points with the range vector and the lowest value.
                GetAxisRange(out _, out _, out _, out _, out _, out _, out _);
                // Also needed here, since the plot reads customRangeVector even when no axes are
                // drawn.
                SetCustomRangeVector();
                return;
            }

            // Get the maxXVector and maxYVector
            GetAxisRange(out Vector2 zero, out float xAxisRange, out float yAxisRange, out Vector2 maxXVector, out Vector2 maxYVector, out Vector2 minXVector, out Vector2 minYVector);

            // Draw the axis from the provided vectors
            if (drawNormalGraph)
            {
                // One path through three points makes a single joined corner at the origin.
                using var axis = new PolylinePath();
                DrawXYAxis(zero, maxXVector, maxYVector, axis);
            }
            else
            {
                using (var xAxis = new PolylinePath())
                {
                    DrawSingleAxis(maxXVector, minXVector, xAxis, scaleXGlobal, positionOffset);
                }

                using (var yAxis = new PolylinePath())
                {
                    DrawSingleAxis(maxYVector, minYVector, yAxis, scaleYGlobal, positionOffset);
                }
            }

            DrawAxisLabels(zero, xAxisRange, yAxisRange);

            DrawTitle(zero, xAxisRange, yAxisRange);

            // Must run after GetAxisRange, which supplies axisScaleX and axisScaleY, and before
            // PlotGridUnits, whose tick spacing reads customRangeVector.
            SetCustomRangeVector();

            PlotGridUnits(zero, maxXVector, maxYVector, minXVector, minYVector);
        }

        private void SetCustomRangeVector()
        {
            // Converts the data-units-per-axis-length ratio, taken on the scaled axis, into data
            // units per unscaled unit, as the plot applies scaleXGlobal afterwards. For example,
            // axisScaleX 2 with scaleXGlobal 1 gives 2, so a data distance of 10 plots as 5.
            customRangeVector = new Vector2(axisScaleX * scaleXGlobal, axisScaleY * scaleYGlobal);
        }

        private void PlotGridUnits(Vector2 zero, Vector2 maxXVector, Vector2 maxYVector, Vector2 minXVector, Vector2 minYVector)
        {
            if (showAxisMarkers)
            {
                if (enableMajorGridUnitX)
                {
                    // Ticks are placed in unscaled local units i, and DrawXUnits multiplies them
                    // by scaleXGlobal.
                    float majorXMarkPos = GetIncrementAmount(majorPosX, customRangeVector.x, useNegativeX);

                    if (maxXVector.x >= zero.x)
                    {
                        float incXValue;
                        if (useNegativeX)
                        {
                            incXValue = 0;
                        }
                        else
                        {
                            incXValue = lowestValue.x;
                        }

                        // Walks right from the origin while the scaled position is within 0.01 of
                        // the axis end, so a tick still lands on the end despite float drift. The
                        // loop ends only if the step is positive.
                        for (float i = positionOffset.x; (i * scaleXGlobal) < maxXVector.x + 0.01f; i += majorXMarkPos)
                        {
                            using var majorXUnit = new PolylinePath();
                            DrawXUnits(zero, i, majorXUnit, majorUnitMarkingSize, majorUnitThickness / thicknessAdjustment, majorUnitColor);

                            if (drawXUnitValues)
                            {
                                // When maxXVector.x is not zero, this equals incXValue. Example:
                                // with lowestValue.x 2, majorPosX 5 and customRangeVector.x 5, the
                                // step is 1, and labels 2, 7 and 12 land at local x 0, 1 and 2.
                                float xValue = maxXVector.x * (incXValue / maxXVector.x);
                                Draw.Text(new Vector2(i * scaleXGlobal, zero.y + xUnitValueFontOffset), Vector3.forward, Mathf.RoundToInt(xValue).ToString(), xUnitValueFontSize, xUnitValueColor);
                            }

                            // The label moves by majorPosX data units while the tick moves by
                            // majorXMarkPos local units, which keeps labels matched to the plotted
                            // data.
                            incXValue += majorPosX;
                        }
                    }

                    if (minXVector.x <= zero.x)
                    {
                        float incXValue;
                        if (useNegativeX)
                        {
                            incXValue = 0;
                        }
                        else
                        {
                            incXValue = lowestValue.x;
                        }

                        // Walks left from the same start, so the tick at the origin is drawn by
                        // both loops. Labels count down by majorPosX.
                        for (float i = positionOffset.x; (i * scaleXGlobal) > minXVector.x - 0.01f; i -= majorXMarkPos)
                        {
                            using var majorXUnit = new PolylinePath();
                            DrawXUnits(zero, i, majorXUnit, majorUnitMarkingSize, majorUnitThickness / thicknessAdjustment, majorUnitColor);

                            if (drawXUnitValues)
                            {
                                float xValue = maxXVector.x * (incXValue / maxXVector.x);
                                Draw.Text(new Vector2(i * scaleXGlobal, zero.y + xUnitValueFontOffset), Vector3.forward, Mathf.RoundToInt(xValue).ToString(), xUnitValueFontSize, xUnitValueColor);
                            }

                            incXValue -= majorPosX;
                        }
                    }
                }

                if (enableMajorGridUnitY)
                {
                    float majorYMarkPos = GetIncrementAmount(majorPosY, customRangeVector.y, useNegativeY);

                    // The Y ticks mirror the X logic, with positions scaled by scaleYGlobal and
                    // labels offset horizontally from the Y axis.
                    if (maxYVector.y >= zero.y)
                    {
                        float incYValue;

                        if (useNegativeY)
                        {
                            incYValue = 0;
                        }
                        else
                        {
                            incYValue = lowestValue.y;
                        }

                        for (float i = positionOffset.y; (i * scaleYGlobal) < maxYVector.y + 0.01f; i += majorYMarkPos)
                        {
                            using var majorYUnit = new PolylinePath();
                            DrawYUnits(zero, i, majorYUnit, majorUnitMarkingSize, majorUnitThickness / thicknessAdjustment, majorUnitColor);

                            if (drawYUnitValues)
                            {
                                float yValue = maxYVector.y * (incYValue / maxYVector.y);
                                Draw.Text(new Vector2(zero.x + yUnitValueFontOffset, i * scaleYGlobal), Vector3.forward, Mathf.RoundToInt(yValue).ToString(), yUnitValueFontSize, yUnitValueColor);
                            }

                            incYValue += majorPosY;
                        }
                    }

                    if (minYVector.y <= zero.y)
                    {
                        float incYValue;

                        if (useNegativeY)
                        {
                            incYValue = 0;
                        }
                        else
                        {
                            incYValue = lowestValue.y;
                        }

                        for (float i = positionOffset.y; (i * scaleYGlobal) > minYVector.y - 0.01f; i -= majorYMarkPos)
                        {
                            using var majorYUnit = new PolylinePath();
                            DrawYUnits(zero, i, majorYUnit, majorUnitMarkingSize, majorUnitThickness / thicknessAdjustment, majorUnitColor);

                            if (drawYUnitValues)
                            {
                                float yValue = maxYVector.y * (incYValue / maxYVector.y);
                                Draw.Text(new Vector2(zero.x + yUnitValueFontOffset, i * scaleYGlobal), Vector3.forward, Mathf.RoundToInt(yValue).ToString(), yUnitValueFontSize, yUnitValueColor);
                            }

                            incYValue -= majorPosY;
                        }
                    }
                }

                if (enableMinorGridUnitX)
                {
                    float minorXMarkPos = GetIncrementAmount(minorPosX, customRangeVector.x, useNegativeX);

                    // Minor ticks reuse the walk of the major ticks but draw no values. Here the
                    // rightward walk also runs when customXRange is negative.
                    if ((maxXVector.x >= zero.x) || (customXRange < 0))
                    {
                        for (float i = positionOffset.x; (i * scaleXGlobal) < maxXVector.x + 0.01f; i += minorXMarkPos)
                        {
                            using var minorXUnit = new PolylinePath();
                            DrawXUnits(zero, i, minorXUnit, minorUnitMarkingSize, minorUnitThickness / thicknessAdjustment, minorUnitColor);
                        }
                    }

                    if (minXVector.x <= zero.x)
                    {
                        for (float i = positionOffset.x; (i * scaleXGlobal) > minXVector.x - 0.01f; i -= minorXMarkPos)
                        {
                            using var minorXUnit = new PolylinePath();
                            DrawXUnits(zero, i, minorXUnit, minorUnitMarkingSize, minorUnitThickness / thicknessAdjustment, minorUnitColor);
                        }
                    }
                }

                if (enableMinorGridUnitY)
                {
                    float minorYMarkPos = GetIncrementAmount(minorPosY, customRangeVector.y, useNegativeY);

                    if (maxYVector.y >= zero.y)
                    {
                        for (float i = positionOffset.y; (i * scaleYGlobal) < maxYVector.y + 0.01f; i += minorYMarkPos)
                        {
                            using var minorYUnit = new PolylinePath();
                            DrawYUnits(zero, i, minorYUnit, minorUnitMarkingSize, minorUnitThickness / thicknessAdjustment, minorUnitColor);
                        }
                    }

                    if (minYVector.y <= zero.y)
                    {
                        for (float i = positionOffset.y; (i * scaleYGlobal) > minYVector.y - 0.01f; i -= minorYMarkPos)
                        {
                            using var minorYUnit = new PolylinePath();
                            DrawYUnits(zero, i, minorYUnit, minorUnitMarkingSize, minorUnitThickness / thicknessAdjustment, minorUnitColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a tick spacing in data units into local units. For example, pos 5 with a factor
        /// of 2 (or -2, for a negative range) gives 2.5, and halves to 1.25 when the axis spans both
        /// signs. Without a custom range, the spacing is used as is.
        /// </summary>
        private float GetIncrementAmount(float pos, float customRangeVectorAxis, bool isNegative)
        {
            float valueFloat;
            if (useCustomRange)
            {
                valueFloat = pos / Mathf.Abs(customRangeVectorAxis);
                if (isNegative)
                {
                    // When the axis spans both signs, this replaces the value above with half of
                    // it. GetIncrementAmount's comment gives an example.
                    valueFloat = (pos / 2) / Mathf.Abs(customRangeVectorAxis);
                }
            }
            else
            {
                valueFloat = pos;
            }
            return valueFloat;
        }

        private void DrawYUnits(Vector2 startPoint, float i, PolylinePath unit, float unitMarkingSize, float unitThickness, Color unitColor)
        {
            var posYMin = new Vector2(startPoint.x, i * scaleYGlobal);
            // A horizontal tick starting at the Y axis line, with its length scaled by
            // scaleXGlobal and yUnitSize.
            var posYMax = new Vector2(startPoint.x + (unitMarkingSize * scaleXGlobal * yUnitSize), i * scaleYGlobal);

            unit.AddPoint(posYMin);
            unit.AddPoint(posYMax);

            Draw.Polyline(unit, false, unitThickness, unitColor);
        }

        private void DrawXUnits(Vector2 startPoint, float i, PolylinePath unit, float unitMarkingSize, float unitThickness, Color unitColor)
        {
            var posXMin = new Vector2(i * scaleXGlobal, startPoint.y);
            // A vertical tick rising from the X axis line, with its length scaled by scaleYGlobal
            // and xUnitSize.
            var posXMax = new Vector2(i * scaleXGlobal, startPoint.y + (unitMarkingSize * scaleYGlobal * xUnitSize));

            unit.AddPoint(posXMin);
            unit.AddPoint(posXMax);

            Draw.Polyline(unit, false, unitThickness, unitColor);
        }

        /// <summary>
        /// Draws the X and Y axis from Vector2 values given
        /// </summary>
        /// <param name="zero">X and Y origin vector point</param>
        /// <param name="maxXVector">Maximum X axis value</param>
        /// <param name="maxYVector">Maximum Y axis value</param>
        /// <param name="axis">PolyLine object</param>
        private void DrawXYAxis(Vector2 zero, Vector2 maxXVector, Vector2 maxYVector, PolylinePath axis)
        {
            axis.AddPoint(maxXVector);
            axis.AddPoint(zero);
            axis.AddPoint(maxYVector);

            Draw.Polyline(axis, false, axisThickness / thicknessAdjustment, axisColor);
        }

        private void DrawSingleAxis(Vector2 maxVector, Vector2 minVector, PolylinePath axis, float scale, Vector2 positionOffset)
        {
            // A plain segment from the max end to the min end of one axis.
            axis.AddPoint(maxVector);
            axis.AddPoint(minVector);

            Draw.Polyline(axis, false, axisThickness / thicknessAdjustment, axisColor);
        }

        /// <summary>
        /// Shows the title using the Shapes library
        /// </summary>
        /// <param name="zero">X and Y origin vector point</param>
        /// <param name="highestXValue">Highest recorded X value on any series</param>
        /// <param name="highestYValue">Highest recorded Y value on any series</param>
        private void DrawTitle(Vector2 zero, float highestXValue, float highestYValue)
        {
            if (showTitle)
            {
                Vector2 titlePosition;
                if (useNegativeX)
                {
                    // The title sits 0.5 above customMaxY plus the offset, centred on the origin
                    // when X spans both signs and on half of customMaxX otherwise. These positions
                    // are not multiplied by the scale, and the text is the fixed string "Title".
                    titlePosition = new Vector2(zero.x + titleFontOffset.x, zero.y + customMaxY + 0.5f + titleFontOffset.y);
                }
                else
                {
                    titlePosition = new Vector2(zero.x + (customMaxX / 2) + titleFontOffset.x, zero.y + customMaxY + 0.5f + titleFontOffset.y);
                }
                Draw.Text(titlePosition, Vector3.forward, "Title", titleFontSize, titleColor);
            }
        }

        /// <summary>
        /// Displays axis labels using the Shapes library, uses vector offset values to set position relative to axis
        /// </summary>
        /// <param name="zero">X and Y origin vector point</param>
        /// <param name="highestXValue">Highest recorded X value on any series</param>
        /// <param name="highestYValue">Highest recorded Y value on any series</param>
        private void DrawAxisLabels(Vector2 zero, float highestXValue, float highestYValue)
        {
            if (showAxisLabels)
            {
                Vector2 axisXLabelPosition, axisYLabelPosition;

                if (useNegativeX)
                {
                    // With a two-sided X axis, the X label goes near the left end. Otherwise it
                    // sits under the middle of the axis, 0.3 below. Example: customMaxX 2, scale
                    // 1, origin (0, 0) and offset (0.24, -0.79) give (1.24, -1.09).
                    axisXLabelPosition = new Vector2(zero.x + (customMinX * scaleXGlobal) + axisFontOffsetX.x - 0.1f, zero.y + axisFontOffsetX.y);
                }
                else
                {
                    axisXLabelPosition = new Vector2(zero.x + ((customMaxX / 2) * scaleXGlobal) + axisFontOffsetX.x, zero.y - 0.3f + axisFontOffsetX.y);
                }

                if (useNegativeY)
                {
                    // With a two-sided Y axis, the Y label goes above the top end. If X is
                    // one-sided, the X label moves next to the origin instead.
                    axisYLabelPosition = new Vector2(zero.x + axisFontOffsetY.x, zero.y + (customMaxY * scaleYGlobal) + axisFontOffsetY.y + 0.1f);
                    if (!useNegativeX)
                    {
                        axisXLabelPosition = new Vector2(zero.x - 0.2f + axisFontOffsetX.x - 0.1f, zero.y + axisFontOffsetX.y);
                    }
                }
                else
                {
                    axisYLabelPosition = new Vector2(zero.x - 0.3f + axisFontOffsetY.x, zero.y + ((customMaxY / 2) * scaleYGlobal) + axisFontOffsetY.y);
                }
                if (useNegativeX && !useNegativeY)
                {
                    // With only X two-sided, the Y label also moves to the top of the Y axis,
                    // replacing the middle position set above.
                    axisYLabelPosition = new Vector2(zero.x + axisFontOffsetY.x, zero.y + (customMaxY * scaleYGlobal) + axisFontOffsetY.y + 0.1f);
                }

                Draw.Text(axisXLabelPosition, Vector3.forward, xAxisName, axisFontSize, xAxisNameColor);
                Draw.Text(axisYLabelPosition, Vector3.forward, yAxisName, axisFontSize, yAxisNameColor);
            }
        }

        /// <summary>
        /// Calculates the maximum values from the dataset
        /// </summary>
        /// <param name="zero">X and Y origin vector point</param>
        /// <param name="xAxisRange">Largest X value from dataset</param>
        /// <param name="yAxisRange">Largest Y value from dataset</param>
        /// <param name="maxXVector">Maximum X axis value</param>
        /// <param name="maxYVector">Maximum Y axis value</param>
        private void GetAxisRange(out Vector2 zero, out float xAxisRange, out float yAxisRange, out Vector2 maxXVector, out Vector2 maxYVector, out Vector2 minXVector, out Vector2 minYVector)
        {
            // The local origin is the position offset times the scale, the same mapping every
            // plotted point receives.
            zero = new Vector2((0 + positionOffset.x) * scaleXGlobal, (0 + positionOffset.y) * scaleYGlobal);

            // The maxima start at 0, so an axis end never falls below the origin even when all
            // data are negative.
            float xAxis = 0;
            float yAxis = 0;

            foreach (var series in graphData.series)
            {
                foreach (var point in series.values)
                {
                    if (point.x > xAxis)
                    {
                        xAxis = point.x;
                    }
                    if (point.y > yAxis)
                    {
                        yAxis = point.y;
                    }

                    // The only place lowestValue moves after GetLowestValuePosition. It can only
                    // decrease.
                    if (point.y < lowestValue.y)
                    {
                        lowestValue.y = point.y;
                    }

                    if (point.x < lowestValue.x)
                    {
                        lowestValue.x = point.x;
                    }
                }
            }

            // Example: x values from 2 to 12 give xAxis 12, lowestValue.x 2 and xAxisRange 10.
            xAxisRange = xAxis - lowestValue.x;
            yAxisRange = yAxis - lowestValue.y;

            if (useCustomRange)
            {
                // Custom ends are customMin/customMax in local units, placed on the axis line
                // through the offset origin and then scaled.
                maxXVector = new Vector2((customMaxX + positionOffset.x) * scaleXGlobal, (0 + positionOffset.y) * scaleYGlobal);
                maxYVector = new Vector2((0 + positionOffset.x) * scaleXGlobal, (customMaxY + positionOffset.y) * scaleYGlobal);

                minXVector = new Vector2((customMinX + positionOffset.x) * scaleXGlobal, (0 + positionOffset.y) * scaleYGlobal);
                minYVector = new Vector2((0 + positionOffset.x) * scaleXGlobal, (customMinY + positionOffset.y) * scaleYGlobal);
            }
            else
            {
                maxXVector = new Vector2((xAxis + positionOffset.x) * scaleXGlobal, (0 + positionOffset.y) * scaleYGlobal);
                maxYVector = new Vector2((0 + positionOffset.x) * scaleXGlobal, (yAxis + positionOffset.y) * scaleYGlobal);

                // Compares a raw data value with the scaled local origin. When the data minimum
                // lies above it, the negative half of the axis collapses to the origin.
                if (lowestValue.x <= zero.x)
                {
                    minXVector = new Vector2((lowestValue.x + positionOffset.x) * scaleXGlobal, (0 + positionOffset.y) * scaleYGlobal);
                }
                else
                {
                    minXVector = zero;
                }

                if (lowestValue.y <= zero.y)
                {
                    minYVector = new Vector2((0 + positionOffset.x) * scaleXGlobal, (lowestValue.y + positionOffset.y) * scaleYGlobal);
                }
                else
                {
                    minYVector = zero;
                }
            }

            // Store the whole length of axis
            xLength = maxXVector - minXVector;
            // yLength.y and xLength.x are the only components read, as the divisors in the ratios
            // below.
            yLength = maxYVector - minYVector;

            // Calculate scale for axis based on custom range
            axisScaleX = xAxisRange / xLength.x;
            // Trace with custom range 2, scale 1 and offset 0: the X axis runs from 0 to 2, so
            // xLength.x is 2, and a data range of 10 gives axisScaleX 5. GeneratePlotPointValue
            // then maps x 12 with lowestValue.x 2 to (12 - 2) / 5 = 2, the axis end. A zero-length
            // axis gives an infinite or NaN ratio, since float division does not throw.
            axisScaleY = yAxisRange / yLength.y;
        }
    }
}
