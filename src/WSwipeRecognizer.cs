using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// A finger that lifts at least a tenth of the screen height from where it went down is a
    /// swipe in its main direction (left, right, up or down).
    /// </summary>
    public class WSwipeRecognizer<T> : WDiscreteRecognizer<T> where T : WSwipeData, new()
    {
        private const float MinDistanceFactor = 0.1f;

        private bool _horizontalFlag;
        private bool _verticalFlag;

        /// <summary>
        /// horizontalFlag or verticalFlag count only the move along that axis (left/right or
        /// up/down); time, the intervals, inputCount and rayFlag are those of
        /// WDiscreteRecognizer.
        /// </summary>
        public static WSwipeRecognizer<T> Register(RecognizeCallback cb, bool horizontalFlag = false, bool verticalFlag = false,
            int time = 1, float minInterval = 0, float maxInterval = float.MaxValue, int inputCount = 1, bool rayFlag = false)
        {
            WSwipeRecognizer<T> res = new WSwipeRecognizer<T>();
            res._horizontalFlag = horizontalFlag;
            res._verticalFlag = verticalFlag;
            res.Init(cb, time, minInterval, maxInterval, inputCount, rayFlag);
            return res;
        }

        protected override bool IsEligible(int id)
        {
            WInputData input = WInputController.GetInputById(id);
            if (input == null || input.statu != TouchPhase.Ended)
            {
                return false;
            }
            if (rayFlag && input.selection == null)
            {
                return false;
            }
            return Move(input).magnitude >= Screen.height * MinDistanceFactor;
        }

        protected override void Callback(T data)
        {
            Vector2 move = Move(data.inputDataDic[0]);
            if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
            {
                data.direction4 = move.x < 0 ? WInputController.Direction4Enum.LEFT : WInputController.Direction4Enum.RIGHT;
            }
            else
            {
                data.direction4 = move.y > 0 ? WInputController.Direction4Enum.UP : WInputController.Direction4Enum.DOWN;
            }
            base.Callback(data);
        }

        private Vector2 Move(WInputData input)
        {
            Vector2 move = input.pos - input.startPos;
            if (_horizontalFlag)
            {
                move.y = 0;
            }
            else if (_verticalFlag)
            {
                move.x = 0;
            }
            return move;
        }
    }
}
