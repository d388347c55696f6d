using System.Collections.Generic;

namespace Weltavex
{
    /// <summary>
    /// What WInputController runs each frame.
    /// </summary>
    public abstract class WRecognizer
    {
        public abstract bool Recognize();
    }

    /// <summary>
    /// A gesture recognizer; WInputController runs Recognize on it every frame from Init until
    /// WInputController.RemoveRecognizer.
    /// </summary>
    public class WRecognizer<T> : WRecognizer where T : WInputsData, new()
    {
        public delegate void RecognizeCallback(T data);

        public int inputCount = 1;
        /// <summary>
        /// The gesture must be made on an object (the input's selection).
        /// </summary>
        public bool rayFlag;

        private RecognizeCallback _callback;

        protected void Init(RecognizeCallback cb, int inputCount, bool rayFlag)
        {
            _callback = cb;
            this.inputCount = inputCount;
            this.rayFlag = rayFlag;
            WInputController.AddRecognizer(this);
        }

        /// <summary>
        /// True when the recognizer takes part this frame; subclasses check the inputs.
        /// </summary>
        public override bool Recognize()
        {
            return _callback != null;
        }

        protected virtual void InvokeCallback()
        {
            T data = new T();
            data.inputDataDic = new Dictionary<int, WInputData>();
            for (int i = 0; i < WInputController.InputCount; i++)
            {
                data.inputDataDic[i] = WInputController.GetInputById(i);
            }
            Callback(data);
        }

        protected virtual void Callback(T data)
        {
            if (_callback != null)
            {
                _callback(data);
            }
        }
    }
}
