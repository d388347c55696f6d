using System.Collections.Generic;

namespace Weltavex
{
    /// <summary>
    /// What a recognizer hands its callback.
    /// </summary>
    public class WInputsData
    {
        /// <summary>
        /// The inputs held when the gesture was recognized, by id (0 is the first finger down);
        /// null in a continuous gesture's end callback.
        /// </summary>
        public Dictionary<int, WInputData> inputDataDic;
    }
}
