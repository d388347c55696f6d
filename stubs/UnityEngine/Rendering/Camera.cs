// Stand-in for the engine's Camera and Light: nothing is rendered, colours are kept; a plain perspective projection.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        // Vertical, in degrees.
        public float fieldOfView = 60f;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.LiveSceneObjects())
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        // Screen pixels (origin bottom left); z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float aspect = (float)Screen.width / Screen.height;
            float x = p.x * f / aspect / p.z;
            float y = p.y * f / p.z;
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, p.z);
        }

        internal void ScreenRay(Vector2 screenPoint, out Vector3 origin, out Vector3 direction)
        {
            float f = 1f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float aspect = (float)Screen.width / Screen.height;
            float x = screenPoint.x / Screen.width * 2f - 1f;
            float y = screenPoint.y / Screen.height * 2f - 1f;
            origin = transform.position;
            direction = (transform.rotation * new Vector3(x * aspect / f, y / f, 1f)).normalized;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
}
