// Stand-in for UnityEngine.UI's graphics (Graphic, Text, Image): nothing is drawn, colour, text and sprite are kept.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        // Null means the default UI material.
        public Material material;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        // The rectangle takes the sprite's own size.
        public void SetNativeSize()
        {
            if (sprite != null)
            {
                rectTransform.sizeDelta = sprite.rect.size;
            }
        }
    }
}
