/*
 * Builds a music panel with one card per music config, each card holding two tracks that can be
 * previewed or switched on and off. Start creates the cards in a grid, sets up the track buttons
 * and keeps them in _itemList, so it must run before Open or Close use _cg. Open fades the panel
 * in, runs Refresh to lock or unlock cards against PiecesManager.LastUnlockedTheme, and starts the
 * rain effect once the fade ends. Close fades the panel out, returns to the main widget and stops
 * any preview and the rain. One shared play flag and _playMusicItem track the track being
 * previewed across all cards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

namespace Weltavex
{
	public class MusicWidget : MonoBehaviour
	{
		/// <summary>
		/// One card, built from one config: its root object, title text, the theme that unlocks it,
		/// the two title decorations and its two track entries.
		/// </summary>
		public class Item
		{
			public GameObject go;
			public Text text;
			public GameManager.ThemeEnum theme;
			public RectTransform titleL;
			public RectTransform titleR;
			public List<MusicItem> itemList = new List<MusicItem>();
		}

		/// <summary>
		/// UI handles for one track: the preview button and its two icons, the label that toggles
		/// the track, and the checkmark showing whether it is enabled.
		/// </summary>
		public class MusicItem
		{
			public GameObject border;
			public GameObject checkmark;
			public Image normalIcon;
			public AudioManager.Music music;
			public Button musicBtn;
			public Image playIcon;
			public Button toggleBtn;
		}

		public Button albumBtn;
		public Transform content;
		public RectTransform itemPrefab;
		/// <summary>
		/// Both arrays are read by card index in Refresh, in the same order as
		/// AudioManager.Instance.CFGArr, so each needs at least as many entries as there are
		/// configs.
		/// </summary>
		public string[] locKeyArr;
		public string[] unlockLocKeyArr;
		public ParticleSystem rainPrefab;
		public GameObject rainMask;
		/// <summary>
		/// Offsets from the centre of content used to place cards on a two-by-two grid.
		/// </summary>
		public float itemXDiff = 250f;
		public float itemYDiff = 128f;

		/// <summary>
		/// Title decoration layouts: the wide pair is used for unlocked cards and the narrow pair
		/// for locked ones.
		/// </summary>
		public float titleWideX = 116f;
		public float titleWideWidth = 132f;
		public float titleNarrowX = 160f;
		public float titleNarrowWidth = 44f;

		public static MusicWidget Instance;

		private List<Item> _itemList = new List<Item>();

		private CanvasGroup _cg;

		/// <summary>
		/// True while a preview plays; _playMusicItem keeps pointing at the last started track even
		/// after playback stops.
		/// </summary>
		private bool _playFlag;

		private MusicItem _playMusicItem;

		private ParticleSystem _rain;

		public void Close()
		{
			_cg.DOFade(0f, 0.5f);
			_cg.blocksRaycasts = false;
			AudioManager.PlayWidget();

			UIManager.CurrWidget = UIManager.WidgetEnum.main;
			MainWidget.Instance.Open();

			// Passing the playing track back into MusicBtnClicked stops it: the flag is true, and
			// because the item equals _playMusicItem, nothing restarts.
			if (_playFlag && _playMusicItem != null)
				MusicBtnClicked(_playMusicItem);
			_rain.Stop();
		}

		public void Open()
		{
			// The rain starts only after the fade-in completes, not when Open is called.
			_cg.DOFade(1f, 0.5f).OnComplete(() =>
			{
				_rain.Play();
			});
			_cg.blocksRaycasts = true;
			Refresh();
			AudioManager.PlayWidget();
		}

		void AlbumClicked()
		{
			if (LocalizationManager.CurrentLanguageCode == "zh-CN")
				Application.OpenURL("https://music.example/album?id=1000");
			else
				Application.OpenURL("https://audio.example/sets/soundtrack");
		}

		/// <summary>
		/// Looks up every child by a fixed path under trans, so a prefab with a different layout
		/// makes Find return null and throws here. Only the first two entries of cfg.musicArr are
		/// used, and each click listener captures its own MusicItem.
		/// </summary>
		Item ItemInit(Transform trans, AudioManager.MusicCFG cfg)
		{
			// 主Item
			Item ret = new Item();
			ret.go = trans.gameObject;
			ret.text = trans.Find("Text").GetComponent<Text>();
			ret.theme = cfg.unlockedTheme;
			ret.titleL = trans.Find("Text/ImageL").GetComponent<RectTransform>();
			ret.titleR = trans.Find("Text/ImageR").GetComponent<RectTransform>();
			// 子Item一号
			MusicItem mi1 = new MusicItem();
			mi1.checkmark = trans.Find("CG/Toggle1/Border/Checkmark").gameObject;
			mi1.border = mi1.checkmark.transform.parent.gameObject;
			mi1.music = AudioManager.GetMusic(cfg.musicArr[0]);
			mi1.musicBtn = trans.Find("CG/Toggle1/MusicBG").GetComponent<Button>();
			mi1.musicBtn.onClick.AddListener(() => { MusicBtnClicked(mi1); });
			mi1.normalIcon = trans.Find("CG/Toggle1/MusicBG/NormalIcon").GetComponent<Image>();
			mi1.playIcon = trans.Find("CG/Toggle1/MusicBG/PlayIcon").GetComponent<Image>();
			mi1.toggleBtn = trans.Find("CG/Toggle1/Label").GetComponent<Button>();
			mi1.toggleBtn.onClick.AddListener(() => { MusicToggleClicked(mi1); });
			ret.itemList.Add(mi1);
			// 子Item二号
			MusicItem mi2 = new MusicItem();
			mi2.checkmark = trans.Find("CG/Toggle2/Border/Checkmark").gameObject;
			mi2.border = mi2.checkmark.transform.parent.gameObject;
			mi2.music = AudioManager.GetMusic(cfg.musicArr[1]);
			mi2.musicBtn = trans.Find("CG/Toggle2/MusicBG").GetComponent<Button>();
			mi2.musicBtn.onClick.AddListener(() => { MusicBtnClicked(mi2); });
			mi2.normalIcon = trans.Find("CG/Toggle2/MusicBG/NormalIcon").GetComponent<Image>();
			mi2.playIcon = trans.Find("CG/Toggle2/MusicBG/PlayIcon").GetComponent<Image>();
			mi2.toggleBtn = trans.Find("CG/Toggle2/Label").GetComponent<Button>();
			mi2.toggleBtn.onClick.AddListener(() => { MusicToggleClicked(mi2); });
			ret.itemList.Add(mi2);

			return ret;
		}

		void ListInit()
		{
			for (int ix = 0, max1 = AudioManager.Instance.CFGArr.Length; ix < max1; ++ix)
			{
				AudioManager.MusicCFG cfg = AudioManager.Instance.CFGArr[ix];
				RectTransform rt = KTransform.InstantiateComByPrefabTrans<RectTransform>(itemPrefab, content);
				// 屏幕位置只有四个，8因为第一行第二行挨得太近
				float posX = (ix % 2 == 0 ? -itemXDiff : itemXDiff);
				float posY = (ix / 2 == 0 ? itemYDiff : -itemYDiff);
				rt.anchoredPosition = new Vector2(posX, posY);
				Item item = ItemInit(rt, cfg);
				_itemList.Add(item);
				// 子项且Icon初始化
				item.itemList[0].normalIcon.sprite = item.itemList[0].music.normalIcon;
				item.itemList[0].playIcon.sprite = item.itemList[0].music.playIcon;
				// A zero-length fade hides the play icon at once, so each track starts showing
				// only its normal icon.
				item.itemList[0].playIcon.DOFade(0f, 0f);
				item.itemList[1].normalIcon.sprite = item.itemList[1].music.normalIcon;
				item.itemList[1].playIcon.sprite = item.itemList[1].music.playIcon;
				item.itemList[1].playIcon.DOFade(0f, 0f);
				// 子项显示文本初始化
				item.itemList[0].toggleBtn.GetComponent<Text>().text = item.itemList[0].music.name;
				item.itemList[1].toggleBtn.GetComponent<Text>().text = item.itemList[1].music.name;
				// 子项动态雨效果初始化
				if (cfg.unlockedTheme == GameManager.ThemeEnum.EX)
				{
					_rain = KTransform.InstantiateComByPrefabTrans<ParticleSystem>(rainPrefab, rt);
					KTransform.InstantiateGOByPrefabTrans(rainMask, item.itemList[0].musicBtn.transform);
					KTransform.InstantiateGOByPrefabTrans(rainMask, item.itemList[1].musicBtn.transform);
				}
			}
		}

		/// <summary>
		/// One shared flag controls playback. While something plays, clicking any track stops the
		/// music and resets the visuals of the track that was playing; another track then starts.
		/// </summary>
		void MusicBtnClicked(MusicItem item)
		{
			// Nothing playing, click A: A starts and the flag becomes true. Click A again: A
			// stops, the flag becomes false and no call follows. Click B while A plays: A stops,
			// the flag becomes false, B differs from A, so the recursive call starts B.
			if (_playFlag)
			{
				AudioManager.StopMusicInUI();
				_playMusicItem.normalIcon.DOFade(1f, 1f);
				_playMusicItem.playIcon.DOFade(0f, 1f);
				_playMusicItem.musicBtn.transform.DOKill();
				_playMusicItem.musicBtn.transform.localEulerAngles = Vector3.zero;
			}
			else
			{
				AudioManager.PlayMusicInUI(item.music.musicEnum);
				item.normalIcon.DOFade(0f, 1f);
				item.playIcon.DOFade(1f, 1f);
				// Turns -180 degrees every 8 seconds with incremental endless loops, which gives a
				// steady spin of 22.5 degrees per second until DOKill above stops it and the angle
				// is reset.
				item.musicBtn.transform.DOLocalRotate(new Vector3(0f, 0f, -180f), 2f * 4f, RotateMode.Fast)
					.SetLoops(-1, LoopType.Incremental)
					.SetEase(Ease.Linear);
				_playMusicItem = item;
			}
			_playFlag = !_playFlag;
			if (!_playFlag && item != _playMusicItem)
				MusicBtnClicked(item);
		}

		/// <summary>
		/// Switching a track on is always allowed. Switching one off is refused when it would leave
		/// no enabled track on an unlocked card. The count covers enabled tracks whose border is
		/// active, and Refresh activates borders only on unlocked cards. If that count is 1, the
		/// click is ignored.
		/// </summary>
		void MusicToggleClicked(MusicItem item)
		{
			bool toggleFlag = true;
			if (item.music.enable == true)
			{
				int enableCount = 0;
				for (int ix = 0, max1 = _itemList.Count; ix < max1; ++ix)
				{
					if (_itemList[ix].itemList[0].music.enable == true && _itemList[ix].itemList[0].border.activeInHierarchy)
						++enableCount;
					if (_itemList[ix].itemList[1].music.enable == true && _itemList[ix].itemList[1].border.activeInHierarchy)
						++enableCount;
				}
				if (enableCount <= 1)
					toggleFlag = false;
			}

			if (toggleFlag == true)
			{
				item.music.SetEnable(!item.music.enable);
				// The checkmark follows the new state of the music, read back after SetEnable.
				item.checkmark.SetActive(item.music.enable);
			}
		}

		/// <summary>
		/// 刷新当前解锁项
		/// </summary>
		void Refresh()
		{
			// A card unlocks when its theme is at or below the last unlocked theme in enum order.
			// A locked EX card is hidden outright; other locked cards stay visible at half alpha
			// and cannot be used.
			for (int ix = 0, max1 = _itemList.Count; ix < max1; ++ix)
			{
				bool unlockedFlag = _itemList[ix].theme <= PiecesManager.LastUnlockedTheme;
				if (_itemList[ix].theme == GameManager.ThemeEnum.EX)
					_itemList[ix].go.SetActive(unlockedFlag);
				// Passing true includes inactive children, so the group is found even on a card
				// just hidden.
				CanvasGroup cg = _itemList[ix].go.GetComponentInChildren<CanvasGroup>(true);
				cg.interactable = unlockedFlag;
				_itemList[ix].itemList[0].border.SetActive(unlockedFlag);
				_itemList[ix].itemList[1].border.SetActive(unlockedFlag);
				_itemList[ix].itemList[0].checkmark.SetActive(_itemList[ix].itemList[0].music.enable);
				_itemList[ix].itemList[1].checkmark.SetActive(_itemList[ix].itemList[1].music.enable);
				// Title
				if (unlockedFlag == true)
				{
					_itemList[ix].text.text = ScriptLocalization.Get(unlockLocKeyArr[ix]);
					_itemList[ix].titleL.anchoredPosition = new Vector2(-titleWideX, 2f);
					_itemList[ix].titleL.sizeDelta = new Vector2(titleWideWidth, 4f);
					_itemList[ix].titleR.anchoredPosition = new Vector2(+titleWideX, 2f);
					_itemList[ix].titleR.sizeDelta = new Vector2(titleWideWidth, 4f);
					// Group透明度
					cg.alpha = 1f;
				}
				else
				{
					_itemList[ix].text.text = ScriptLocalization.Get(locKeyArr[ix]);
					_itemList[ix].titleL.anchoredPosition = new Vector2(-titleNarrowX, 2f);
					_itemList[ix].titleL.sizeDelta = new Vector2(titleNarrowWidth, 4f);
					_itemList[ix].titleR.anchoredPosition = new Vector2(+titleNarrowX, 2f);
					_itemList[ix].titleR.sizeDelta = new Vector2(titleNarrowWidth, 4f);
					// Group透明度
					cg.alpha = 0.5f;
				}
			}
		}

		// 生命周期函数
		void Start()
		{
			Instance = this;
			_cg = GetComponent<CanvasGroup>();
			// The first child of this object must carry the close button. ListInit runs after
			// Instance and _cg are set.
			transform.GetChild(0).GetComponent<Button>().onClick.AddListener(Close);
			albumBtn.onClick.AddListener(AlbumClicked);
			ListInit();
		}
	}
}
