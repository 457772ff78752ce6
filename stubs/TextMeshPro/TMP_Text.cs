// Plain stand-in for TextMeshPro: UI text components that keep their text.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
