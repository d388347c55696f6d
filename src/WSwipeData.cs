namespace Weltavex
{
    public class WSwipeData : WDiscreteData
    {
        /// <summary>
        /// The swipe's main direction on the screen.
        /// </summary>
        public WInputController.Direction4Enum direction4;
    }
}
