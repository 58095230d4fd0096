// Stand-in for the Unity engine's UI and for TextMeshPro: the fields the game sets, which the text
// screen prints.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public readonly UnityEvent onClick = new UnityEvent();
    }

    public class VerticalLayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();
        public float spacing;
    }

    public class LayoutElement : Behaviour
    {
        public float preferredHeight;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
