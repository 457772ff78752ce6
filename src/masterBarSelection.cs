using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parent of a chart's bars: each customBarSelection below it registers itself, and a selection
/// change is handed on to all of them so the matching bar reacts.
/// </summary>
public class masterBarSelection : MonoBehaviour
{
    private List<customBarSelection> bars = new List<customBarSelection>();

    public void Register(customBarSelection bar)
    {
        if (!bars.Contains(bar))
            bars.Add(bar);
    }

    public void Unregister(customBarSelection bar)
    {
        bars.Remove(bar);
    }

    public void ToogleSelection(string category, string group)
    {
        for (int i = 0; i < bars.Count; i++)
            bars[i].ToogleSelection(category, group);
    }

    public void SetSelection(string category, string group, bool selected)
    {
        for (int i = 0; i < bars.Count; i++)
            bars[i].SetSelection(category, group, selected);
    }
}
