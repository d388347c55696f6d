// Stand-in for the engine's render assets and settings (Material, Shader, Texture, Sprite, RenderSettings): values only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private Dictionary<int, float> _floats = new Dictionary<int, float>();
        public Texture mainTexture;

        private Material()
        {
        }

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            mainTexture = source.mainTexture;
            _colors = new Dictionary<int, Color>(source._colors);
            _floats = new Dictionary<int, float>(source._floats);
            name = source.name;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        // A colour never set reads white, a float never set 0.
        public Color GetColor(string name)
        {
            Color c;
            return _colors.TryGetValue(Shader.PropertyToID(name), out c) ? c : Color.white;
        }

        public void SetColor(string name, Color value)
        {
            _colors[Shader.PropertyToID(name)] = value;
        }

        public float GetFloat(string name)
        {
            float f;
            return _floats.TryGetValue(Shader.PropertyToID(name), out f) ? f : 0f;
        }

        public void SetFloat(int nameID, float value)
        {
            _floats[nameID] = value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _Ids = new Dictionary<string, int>();

        // A stable id per property name for the run.
        public static int PropertyToID(string name)
        {
            int id;
            if (!_Ids.TryGetValue(name, out id))
            {
                id = _Ids.Count + 1;
                _Ids[name] = id;
            }
            return id;
        }

        /// <summary>
        /// Unity returns null for a name it has no shader for; this stub always returns a new
        /// shader carrying the name.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class ShaderVariantCollection : Object
    {
        public void WarmUp()
        {
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The size is ignored, unlike Unity's Texture2D, which keeps its width and height.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        // In pixels; SetNativeSize gives an Image this size.
        public Rect rect;

        /// <summary>
        /// Only the rect is kept; Unity's sprite also keeps the texture and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.rect = rect;
            return sprite;
        }
    }

    public static class RenderSettings
    {
        public static Color fogColor = Color.gray;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }
}
