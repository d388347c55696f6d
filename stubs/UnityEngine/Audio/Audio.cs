// Stand-in for the engine's audio (AudioSource, AudioClip): nothing is heard; a playing source's time runs to the clip's end.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float _length;

        public float length
        {
            get { return _length; }
        }

        // A silent clip lengthSamples / frequency seconds long.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip._length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float time;
        private bool _playing;
        private bool _paused;

        // False while paused or stopped.
        public bool isPlaying
        {
            get { return _playing && !_paused; }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            time = 0f;
            _playing = true;
            _paused = false;
        }

        public void Stop()
        {
            time = 0f;
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            _paused = true;
        }

        public void UnPause()
        {
            _paused = false;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        // Audio runs on unscaled time; a clip that is not looped stops at its end.
        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.unscaledDeltaTime;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
