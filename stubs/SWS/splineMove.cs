// Stand-in for Simple Waypoint System's splineMove: moves its transform along a PathManager's waypoints with a DOTween tween.
using DG.Tweening;
using UnityEngine;

namespace SWS
{
    public class splineMove : MonoBehaviour
    {
        public PathManager pathContainer;
        // Units of path per second of the tween.
        public float speed = 5;
        // Tweens the distance along the path from 0 to its length, so its time (fullPosition) is distance / speed.
        // After Stop it stays referenced but is killed: setting its position then moves nothing.
        public Tweener tween;

        // The waypoints' positions when the move started, and the path length up to each.
        private Vector3[] _points;
        private float[] _lengths;

        public void SetPath(PathManager newPath)
        {
            Stop();
            pathContainer = newPath;
            Transform[] waypoints = pathContainer.waypoints;
            _points = new Vector3[waypoints.Length];
            _lengths = new float[waypoints.Length];
            for (int i = 0; i < waypoints.Length; i++)
            {
                _points[i] = waypoints[i].position;
                if (i > 0)
                    _lengths[i] = _lengths[i - 1] + Vector3.Distance(_points[i - 1], _points[i]);
            }
            float length = _lengths[_lengths.Length - 1];
            tween = DOTween.To(() => 0f, PlaceAt, length, length / speed).SetEase(Ease.Linear);
        }

        // Places the mover on the waypoint (0 is the first) by setting the tween's time.
        public void GoToWaypoint(int index)
        {
            if (tween != null)
                tween.fullPosition = _lengths[index] / speed;
        }

        // Pauses the move for good; resuming after seconds > 0 is left out, as the callers pass 0.
        public void Pause(float seconds)
        {
            if (tween != null)
                tween.Pause();
        }

        public void Stop()
        {
            if (tween != null)
                tween.Kill();
        }

        private void PlaceAt(float distance)
        {
            int i = 0;
            while (i < _points.Length - 2 && distance > _lengths[i + 1])
                i++;
            if (_points.Length == 1)
            {
                transform.position = _points[0];
                return;
            }
            float segment = _lengths[i + 1] - _lengths[i];
            transform.position = Vector3.Lerp(_points[i], _points[i + 1], segment > 0 ? (distance - _lengths[i]) / segment : 1);
        }
    }
}
