// Stand-in for Unity's UI and TextMesh Pro components: the values a player would see on them.
namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Component
    {
        public string text = "";
        public Color color = Color.white;
        public float outlineWidth;
        public Color outlineColor;
    }
}
