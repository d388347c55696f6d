// Stand-in for TextMesh Pro's 3D text component (TMPro.TextMeshPro): its text, alpha and shared font material.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        // The font's material, shared by every text that uses the font (the scene assigns it).
        public Material fontSharedMaterial;

        [SerializeField]
        private string _text = string.Empty;
        [SerializeField]
        private Color _color = Color.white;

        public string text
        {
            get { return _text; }
            set { _text = value == null ? string.Empty : value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float alpha
        {
            get { return _color.a; }
            set { _color.a = value; }
        }
    }
}
