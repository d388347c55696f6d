// Stand-in for the engine's render assets and settings (Material, Shader, Texture, Sprite, RenderSettings): values only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int _ColorId = Shader.PropertyToID("_Color");
        private Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private Dictionary<int, float> _floats = new Dictionary<int, float>();
        public Shader shader;
        public Texture mainTexture;

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            _colors = new Dictionary<int, Color>(source._colors);
            _floats = new Dictionary<int, float>(source._floats);
            name = source.name;
        }

        public Color color
        {
            get { return GetColor(_ColorId); }
            set { SetColor(_ColorId, value); }
        }

        // A colour never set reads white, a float never set 0.
        public Color GetColor(int nameID)
        {
            Color c;
            return _colors.TryGetValue(nameID, out c) ? c : Color.white;
        }

        public Color GetColor(string name)
        {
            return GetColor(Shader.PropertyToID(name));
        }

        public void SetColor(int nameID, Color value)
        {
            _colors[nameID] = value;
        }

        public void SetColor(string name, Color value)
        {
            SetColor(Shader.PropertyToID(name), value);
        }

        public float GetFloat(int nameID)
        {
            float f;
            return _floats.TryGetValue(nameID, out f) ? f : 0f;
        }

        public float GetFloat(string name)
        {
            return GetFloat(Shader.PropertyToID(name));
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
        private static readonly Dictionary<string, Shader> _Found = new Dictionary<string, Shader>();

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

        public static Shader Find(string name)
        {
            Shader shader;
            if (!_Found.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                _Found[name] = shader;
            }
            return shader;
        }
    }

    public class ShaderVariantCollection : Object
    {
        private bool _warmedUp;

        public bool isWarmedUp
        {
            get { return _warmedUp; }
        }

        public void WarmUp()
        {
            _warmedUp = true;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        // In pixels; SetNativeSize gives an Image this size.
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.rect = rect;
            return sprite;
        }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = Color.gray;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }
}
