using UnityEngine;

namespace Calnoro.Graph
{
    /// <summary>
    /// Colours to pick a line colour from.
    /// </summary>
    [CreateAssetMenu(fileName = "ColorPalette", menuName = "Calnoro/Graph/ColorPalette")]
    public class ColorPalette : ScriptableObject
    {
        public Color[] colors = new Color[0];
    }
}
