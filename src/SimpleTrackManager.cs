/*
 * Mixes layered music: one looping AudioSource per clip, all started together. More layers are
 * made audible as a percent rises. Setting TrackArr rebuilds the child sources, each silent and
 * not yet playing. The static wrappers forward to the instance stored in Start, so none of them
 * works before Start has run, and TrackArr must be set before Play, Pause, Fade or Stop.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
    public class SimpleTrackManager : MonoBehaviour
    {
        /// <summary>
        /// The number of layers audible even at percent 0.
        /// </summary>
        public int defaultTrack = 1;

        private AudioSource[] _sourceArr;
        /// <summary>
        /// True once Play has started every source; Stop clears it.
        /// </summary>
        private bool _playFlag;

        private static AudioClip[] _TrackArr;
        private static SimpleTrackManager _Instance;

        private void FadeTrack(float value, float duration)
        {
            for (int i = 0; i < _sourceArr.Length; i++)
            {
                _sourceArr[i].DOFade(value, duration);
            }
        }

        private void Init()
        {
            // Removes sources from an earlier TrackArr so they don't pile up.
            transform.DestroyChildren();
            _sourceArr = new AudioSource[_TrackArr.Length];
            for (int i = 0; i < _TrackArr.Length; i++)
            {
                GameObject go = new GameObject(_TrackArr[i].name);
                _sourceArr[i] = go.AddComponent<AudioSource>();
                go.transform.parent = transform;
                _sourceArr[i].clip = _TrackArr[i];
                _sourceArr[i].loop = true;
                _sourceArr[i].volume = 0;
                _sourceArr[i].playOnAwake = false;
            }
        }

        private void PauseTrack(bool pause)
        {
            for (int i = 0; i < _sourceArr.Length; i++)
            {
                if (pause)
                {
                    _sourceArr[i].Pause();
                }
                else
                {
                    _sourceArr[i].UnPause();
                }
            }
        }

        private void PlayTrack(float percent)
        {
            // E.g. 5 sources, defaultTrack 1, percent 0.5: floor(4 * 0.5) + 1 = 3 audible layers;
            // percent 1 makes all 5 audible.
            int count = Mathf.FloorToInt((_sourceArr.Length - defaultTrack) * percent) + defaultTrack;
            for (int i = 0; i < _sourceArr.Length; i++)
            {
                if (!_playFlag)
                {
                    // All sources start in the same call, even muted ones, so later layers come in
                    // on the beat rather than from their start.
                    _sourceArr[i].Play();
                }
                // Volume is only raised here, never lowered; a lower percent leaves earlier layers
                // on until Stop or Fade.
                if (i < count)
                {
                    _sourceArr[i].volume = 1;
                }
            }
            _playFlag = true;
        }

        private void StopTrack()
        {
            for (int i = 0; i < _sourceArr.Length; i++)
            {
                _sourceArr[i].Stop();
                _sourceArr[i].volume = 0;
            }
            _playFlag = false;
        }

        public static AudioClip[] TrackArr { set { _TrackArr = value; _Instance.Init(); } }

        public static void Fade(float value, float duration)
        {
            _Instance.FadeTrack(value, duration);
        }

        public static void Pause(bool pause)
        {
            _Instance.PauseTrack(pause);
        }

        public static void Play(float percent)
        {
            _Instance.PlayTrack(percent);
        }

        public static void Stop()
        {
            _Instance.StopTrack();
        }

        private void Start()
        {
            _Instance = this;
        }


    }
}
