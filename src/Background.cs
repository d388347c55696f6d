/*
 * Base for theme backgrounds. Start subscribes to RenderManager.ColorChange with an empty handler
 * that subclasses override. SetBackgroundActive records the flag and toggles every direct child.
 */
using UnityEngine;

namespace Weltavex
{
    public class Background : MonoBehaviour
    {
        protected bool _activeFlag;


        public virtual void Start()
        {
            RenderManager.ColorChange += ColorChangeHandler;
        }

        public virtual void ColorChangeHandler(Color color, float duration)
        {
        }

        public virtual void SetBackgroundActive(bool active)
        {
            _activeFlag = active;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(active);
            }
        }
    }
}
