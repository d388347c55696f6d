// Stand-in for the engine's canvas (Canvas, CanvasScaler, CanvasGroup, RectTransformUtility): scale and screen-to-rect sums.
using System;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        // Worked out by an enabled CanvasScaler on the same object, as that scaler keeps it; 1 without one.
        public float scaleFactor
        {
            get
            {
                UI.CanvasScaler scaler = GetComponent<UI.CanvasScaler>();
                return scaler != null && scaler.enabled ? scaler.ScaleFactor() : 1f;
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        // The point where the screen point's ray (from cam, or straight into the screen for an overlay canvas
        // when cam is null) meets the rectangle's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 dir = Vector3.forward;
            if (cam != null)
            {
                cam.ScreenRay(screenPoint, out origin, out dir);
            }
            Vector3 normal = rect.rotation * Vector3.back;
            float d = Vector3.Dot(dir, normal);
            if (Math.Abs(d) < 1e-6f)
            {
                return false;
            }
            float t = Vector3.Dot(rect.position - origin, normal) / d;
            if (cam != null && t < 0f)
            {
                return false;
            }
            worldPoint = origin + dir * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;

        // Scale with screen size: the width and height ratios blended in log space by matchWidthOrHeight.
        internal float ScaleFactor()
        {
            double w = Math.Log(Screen.width / referenceResolution.x, 2);
            double h = Math.Log(Screen.height / referenceResolution.y, 2);
            return (float)Math.Pow(2, w + (h - w) * matchWidthOrHeight);
        }
    }
}
