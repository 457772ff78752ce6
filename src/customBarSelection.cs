/*
 * Registers with a masterBarSelection in its parents on Start and unregisters on destroy.
 * ToogleSelection flips and SetSelection sets the selected state of this bar's
 * ChartMaterialController, then refreshes it. Both act only when the given category and group
 * match this bar's BarInfo.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ChartAndGraph;

public class customBarSelection : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        // Any exception is swallowed, such as the null dereference when no parent has a
        // masterBarSelection, so the bar simply stays unregistered.
        try
        {
            GetComponentInParent<masterBarSelection>().Register(this);
        }
        catch (System.Exception)
        {}
    }
    private void OnDestroy()
    {
        try
        {
            GetComponentInParent<masterBarSelection>().Unregister(this);
        }
        catch (System.Exception)
        { }
    }
    public void ToogleSelection(string category, string group)
    {
        BarInfo info = GetComponent<BarInfo>();
        if (info.Category != category)
            return;
        if (info.Group != group)
            return;
        var ac = GetComponent<ChartMaterialController>();
        ac.Selected = !ac.Selected;
        ac.Refresh();
    }
    public void SetSelection(string category, string group, bool selected)
    {
        BarInfo info = GetComponent<BarInfo>();
        if (info.Category != category)
            return;
        if (info.Group != group)
            return;
        var ac = GetComponent<ChartMaterialController>();
        ac.Selected = selected;
        ac.Refresh();
    }
}
