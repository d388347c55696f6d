// Stand-in for the engine's ParticleSystem: no particles, the playing state, start colour and colour module are kept.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        private bool _playing;
        private bool _colorOverLifetimeEnabled;
        private MinMaxGradient _colorOverLifetime = new MinMaxGradient(Color.white);

        public bool isPlaying
        {
            get { return _playing; }
        }

        // A view on this system: setting its members sets the system's, as in the engine.
        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        public void Play(bool withChildren = true)
        {
            SetPlaying(true, withChildren);
        }

        public void Stop(bool withChildren = true)
        {
            SetPlaying(false, withChildren);
        }

        public void Clear(bool withChildren = true)
        {
        }

        private void SetPlaying(bool playing, bool withChildren)
        {
            if (!withChildren)
            {
                _playing = playing;
                return;
            }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps._playing = playing;
            }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem _system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._colorOverLifetimeEnabled; }
                set { _system._colorOverLifetimeEnabled = value; }
            }

            public MinMaxGradient color
            {
                get { return _system._colorOverLifetime; }
                set { _system._colorOverLifetime = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color;
            // Null when the value is a single colour.
            public Gradient gradient;

            public MinMaxGradient(Color color)
            {
                this.color = color;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                color = Color.white;
                this.gradient = gradient;
            }
        }
    }

    public class Gradient
    {
        private GradientColorKey[] _colorKeys = new GradientColorKey[0];
        private GradientAlphaKey[] _alphaKeys = new GradientAlphaKey[0];

        public GradientColorKey[] colorKeys
        {
            get { return _colorKeys; }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return _alphaKeys; }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = colorKeys;
            _alphaKeys = alphaKeys;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
