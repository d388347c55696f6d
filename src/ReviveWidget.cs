/*
 * Declares an empty MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

namespace Weltavex
{
	public class ReviveWidget : MonoBehaviour
	{
	}
}
