// Stand-in for UnityEngine.UI's graphics (and RectTransform): fields only, nothing is drawn.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>
        /// Plain fields: unlike Unity, setting anchoredPosition or sizeDelta here moves nothing.
        /// </summary>
        public Vector2 anchoredPosition, sizeDelta, anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
    }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
    }
    public class RawImage : Graphic
    {
        public Texture texture;
    }
    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }
}
