// Stand-in for the engine's ParticleSystem: no particles; the playing state and start colour are kept.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        private bool _playing;

        public bool isPlaying
        {
            get { return _playing; }
        }

        // Nothing reads the colour module back, so what is set on it is not kept.
        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(); }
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
            public bool enabled;
            public MinMaxGradient color;
        }

        public struct MinMaxGradient
        {
            /// <summary>
            /// The gradient is not kept, unlike Unity.
            /// </summary>
            public MinMaxGradient(Gradient gradient)
            {
            }
        }
    }

    public class Gradient
    {
        /// <summary>
        /// The keys are dropped, whereas Unity's Gradient keeps them for colorKeys and Evaluate.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
        }
    }

    public struct GradientColorKey
    {
        public GradientColorKey(Color col, float time)
        {
        }
    }

    public struct GradientAlphaKey
    {
        public GradientAlphaKey(float alpha, float time)
        {
        }
    }
}
