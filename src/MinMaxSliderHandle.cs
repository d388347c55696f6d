using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Weltavex
{
	public class MinMaxSliderHandle : MonoBehaviour, IDragHandler
	{		
		/// <summary>
		/// Raised on every drag event while the handle is dragged; stays silent when no listener is
		/// attached.
		/// </summary>
		public Action<PointerEventData> valueChanged;

		public void OnDrag(PointerEventData data)
		{
            if (valueChanged != null)
            {
                valueChanged(data);
            }
		}
	}
}
