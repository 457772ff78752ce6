/*
 * Holds one country's values for an indicator and turns them into a single-series GraphData for
 * charting. GetGraphData parses each detail's date into an x value and uses the detail's value as
 * y, keeping list order.
 */
using System;
using System.Collections.Generic;
using Calnoro.Graph;
using UnityEngine;

namespace MivoRia.Data
{
    [Serializable]
    public class IndicatorInstance
    {
        public Indicator indicator;

        public List<IndicatorDetail> details = new List<IndicatorDetail>();

        public GraphData GetGraphData(bool returnYearAsTimestamp = true)
        {
            var graphData = ScriptableObject.CreateInstance<GraphData>();
            var series = new GraphSeries();
            var values = new Vector2[details.Count];

            for (int i = 0; i < details.Count; i++)
            {
                // DateTime.Parse throws on an unparseable date, so one bad detail fails the whole
                // call.
                System.DateTime dateTime = DateTime.Parse(details[i].date);

                long xPos;
                if (returnYearAsTimestamp)
                {
                    // Default x is Unix seconds; a parsed date with no zone is treated as local
                    // time by DateTimeOffset, so the seconds depend on the machine's time zone.
                    xPos = new DateTimeOffset(dateTime).ToUnixTimeSeconds();
                }
                else
                {
                    // Otherwise x is just the four-digit year as a number.
                    xPos = Convert.ToInt64(dateTime.ToString("yyyy"));
                }

                float yPos = Convert.ToSingle(details[i].value);
                values[i] = new Vector2(xPos, yPos);
            }

            // The series takes its name from the linked Indicator, so indicator must be set before
            // this is called.
            series.seriesName = indicator.indicatorName;
            series.values = values;

            graphData.series = new[] {series};

            return graphData;
        }
    }
}
