/*
 * Feeds random candles into the CandleChart on the same object. Start rebuilds the "Player 1"
 * category with 30 candles inside one StartBatch/EndBatch pair. Update then appends one more
 * candle every 3 seconds, each placed further right along x.
 */
using UnityEngine;
using ChartAndGraph;

public class CandleChartFeed : MonoBehaviour {
   
    // Use this for initialization
    void Start ()
    {
        CandleChart candleChart = GetComponent<CandleChart>();
        if (candleChart != null)
        {
            candleChart.DataSource.StartBatch();
            candleChart.DataSource.ClearCategory("Player 1");
            // Initial x runs from 0 in steps of 1/3, so i=29 gives 9.67. The timeframe is a random
            // value below 0.333.
            for (int i = 0; i < 30; i++)
            {
                candleChart.DataSource.AddCandleToCategory(
                   "Player 1", // category name
                   new CandleChartData.CandleValue(
                       Random.Range(5f, 10f),  // open
                       Random.Range(10f,15f), // high
                       Random.Range(0f, 5), //low
                       Random.Range(5f, 10f), // close
                       i * 10f / 30f, // x
                       Random.value * 10f / 30f  //timeframe
                       )
                   );
            }
            candleChart.DataSource.EndBatch();
        }
    }
    /// <summary>
    /// Countdown in seconds to the next appended candle. It is reset to 3 whenever one is added.
    /// </summary>
    float time = 3f;
    /// <summary>
    /// x of the next live candle. It starts at 10, past the last initial candle at 9.67, and grows
    /// 0.3 per candle, so the first appended candle sits at 10.3 and the second at 10.6.
    /// </summary>
    float x = 10f;
    // Update is called once per frame
    void Update ()
    {
        time -= Time.deltaTime;
        if (time <= 0 )
        {
            time = 3f;
            x += 0.3f;
            CandleChart candleChart = GetComponent<CandleChart>();
            candleChart.DataSource.AddCandleToCategory(
                  "Player 1", // category name
                  new CandleChartData.CandleValue(
                      Random.Range(5f, 10f),  // open
                      Random.Range(10f, 15f), // high
                      Random.Range(0f, 5), //low
                      Random.Range(5f, 10f), // close
                      x, // x
                      Random.value* 10f / 30f  //timeframe
                      )
                  , 1f
                  );
        }
    }
}
