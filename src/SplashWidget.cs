/*
 * Shows a splash screen: Awake caps the frame rate at 30 and caches the panel's canvas group, and
 * Start calls Open. Open fades the child in over one second, then warms the shader collection and
 * loads the "Fly" scene asynchronously, while the child and the panel fade out on delays.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace Weltavex
{
	public class SplashWidget : MonoBehaviour
	{
		public float showDuration = 2f;
		public float fadeDuration = 1f;
		public ShaderVariantCollection shaderCollection;
		public CanvasGroup childCG;

		CanvasGroup _cg;

		public void Open()
		{
			_cg.alpha = 1f;
			_cg.DOFade(0f, fadeDuration).SetDelay(showDuration);

			childCG.DOFade(1f, 1f).OnComplete(() =>
			{
				shaderCollection.WarmUp();
				SceneManager.LoadSceneAsync("Fly");
			});

			// With the default 2 seconds, the child fades out from 1 s to 2 s and the panel fades
			// out from 2 s to 3 s.
			childCG.DOFade(0f, 1f).SetDelay(showDuration - 1f);
		}



		void Awake()
		{
			Application.targetFrameRate = 30;
			_cg = GetComponent<CanvasGroup>();
		}

		// 生命周期函数
		void Start()
		{
			Open();
		}
	}
}
