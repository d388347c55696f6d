using System;
using System.Collections.Generic;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// One track's beat map, a data asset per track: obstacles spawn on the beats.
    /// </summary>
    public class MusicData : ScriptableObject
    {
        [Serializable]
        public class Beat
        {
            /// <summary>
            /// Seconds from the start of the track.
            /// </summary>
            public float time;
        }

        /// <summary>
        /// The track's length in seconds, after which the next track plays and the beats repeat.
        /// </summary>
        public float length;

        /// <summary>
        /// Sorted by time.
        /// </summary>
        public List<Beat> beatList = new List<Beat>();
    }
}
