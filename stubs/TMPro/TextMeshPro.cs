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
        private float _alpha = 1;

        public string text
        {
            get { return _text; }
            set { _text = value == null ? string.Empty : value; }
        }

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }
    }
}
