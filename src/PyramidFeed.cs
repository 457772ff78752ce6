/*
 * At start, adds a category named "New category" to the sibling PyramidChart, using the
 * newCategory material with blue and white. It then sets that category's height ratio to 3.
 */
using UnityEngine;
using ChartAndGraph;

public class PyramidFeed : MonoBehaviour
{
    public Material newCategory;
    // Use this for initialization
    void Start ()
    {
        PyramidChart chart = GetComponent<PyramidChart>();
        chart.DataSource.AddCategory("New category",
            new ChartDynamicMaterial(newCategory, Color.blue, Color.white),
            "New",
            "and Fresh",
            null,
            1f,
            1f,
            45,
            45,
            1f,
            1f,0,0);
        chart.DataSource.SetCategoryHeightRatio("New category", 3f);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
