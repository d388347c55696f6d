// Stand-in for the engine's Animator: nothing animates, the state last played is kept.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private string _playedState;

        // Host: the state last passed to Play (null before any).
        public string playedState
        {
            get { return _playedState; }
        }

        public void Play(string stateName)
        {
            _playedState = stateName;
        }
    }
}
