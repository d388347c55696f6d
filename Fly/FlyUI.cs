/*
 * Builds the Fly canvas: a root scaled to a 1280 by 720 reference, the distance and debug texts
 * and colour button, one widget per Build helper, then UIManager, which gets those texts, the
 * button and the three tap-to-close shields. Each helper makes its children under a Widget root,
 * adds the widget component last and fills its fields with the objects it just made. FindRoot ties
 * helpers to other roots: BuildMain needs BookModel and UICamera from the world, and BuildGuide
 * needs the Guide button from BuildGame, so the world is built first and BuildGame runs before
 * BuildGuide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Weltavex;

namespace Fly
{
    /// <summary>
    /// The canvas of the Fly scene: UIManager and its widgets. Buttons carry the names the host's
    /// commands use; closed widgets start faded out and let no taps through.
    /// </summary>
    public static class FlyUI
    {
        /// <summary>
        /// Order matters: UIManager is added after all widgets so the shields returned through the
        /// out parameters already exist, and BuildGame comes before BuildGuide because the guide
        /// looks up a button the game widget made.
        /// </summary>
        public static void Build()
        {
            GameObject canvas = Kit.Root("Canvas");
            canvas.AddComponent<Canvas>();
            CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
            scaler.referenceResolution = new Vector2(1280, 720);

            Text distance = Kit.Text(canvas, "Distance", "0.0KM");
            Text debug = Kit.Text(canvas, "Debug", "");
            Button color = Kit.Button(canvas, "Color");

            BuildMain(canvas);
            BuildGame(canvas);
            Image bookShield;
            BuildBook(canvas, out bookShield);
            Image zenShield;
            BuildZen(canvas, out zenShield);
            Image settingShield;
            BuildSetting(canvas, out settingShield);
            BuildColorSetting(canvas);
            BuildMusic(canvas);
            BuildGuide(canvas);
            BuildIndicator(canvas);
            BuildHint(canvas);
            // The revive widget needs no fields filled; it is only a closed group with its
            // component.
            GameObject revive = Kit.Child(canvas, "ReviveWidget");
            Kit.Group(revive, false);
            revive.AddComponent<ReviveWidget>();

            // The shield closures read UIManager.Instance only when tapped, so it does not matter
            // that this component is added after the widgets that hold them.
            UIManager ui = canvas.AddComponent<UIManager>();
            ui.uiMaterial = Kit.Material("UIMat");
            ui.blurMaterial = Kit.Material("BlurMat");
            ui.changeColorBtn = color;
            // Index order book, zen, setting matches the three out parameters above; the shield
            // colour is black at 80% opacity.
            ui.shieldArr = new[] { bookShield, zenShield, settingShield };
            ui.shieldColor = new Color(0, 0, 0, 0.8f);
            ui.voyageText = distance;
            ui.debugText = debug;

            GameObject events = Kit.Root("EventSystem");
            // Unity UI buttons, toggles and sliders receive input only through an EventSystem, so
            // this root is created for the whole canvas.
            events.AddComponent<UnityEngine.EventSystems.EventSystem>();
        }

        /// <summary>
        /// Every widget is a 1280 by 720 rect, matching the scaler's reference resolution, and its
        /// CanvasGroup starts in the closed state.
        /// </summary>
        private static GameObject Widget(GameObject canvas, string name)
        {
            GameObject go = Kit.Child(canvas, name);
            Kit.Rect(go, 1280, 720);
            Kit.Group(go, false);
            return go;
        }

        /// <summary>
        /// A full-screen shield behind a panel's content that closes it when tapped.
        /// </summary>
        private static Image Shield(GameObject widget, UnityEngine.Events.UnityAction close)
        {
            Button b = Kit.Button(widget, "Close");
            b.onClick.AddListener(close);
            return b.GetComponent<Image>();
        }

        private static void BuildMain(GameObject canvas)
        {
            // The start button gets an Animator; the Book, Zen, Setting, Music and Google buttons
            // each sit on an icon object, and for Book, Zen and Google it is the icon, not the
            // button, that MainWidget stores.
            GameObject go = Widget(canvas, "MainWidget");
            Button start = Kit.Button(go, "Start");
            Kit.Animator(start.gameObject);

            GameObject bookIcon = Kit.Child(go, "BookIcon");
            Kit.Button(bookIcon, "Book");
            Text pieces = Kit.Text(bookIcon, "PieceCount", "");
            ParticleSystem bookParticle = Kit.Particle(go, "BookParticle");

            GameObject zenIcon = Kit.Child(go, "ZenIcon");
            Kit.Button(zenIcon, "Zen");
            // ZenFlash and MenuGuide start inactive; only their objects are handed over, ZenFlash
            // as a RectTransform.
            GameObject zenFlash = Kit.Inactive(Kit.Child(go, "ZenFlash"));
            zenFlash.AddComponent<Image>();

            GameObject settingIcon = Kit.Child(go, "SettingIcon");
            Button setting = Kit.Button(settingIcon, "Setting");
            GameObject musicIcon = Kit.Child(go, "MusicIcon");
            Button music = Kit.Button(musicIcon, "Music");
            GameObject googleIcon = Kit.Child(go, "GoogleIcon");
            Kit.Button(googleIcon, "Google");

            GameObject guide = Kit.Inactive(Kit.Child(go, "MenuGuide"));
            Kit.Animator(guide);
            guide.AddComponent<Image>();

            MainWidget w = go.AddComponent<MainWidget>();
            w.bookIconBg = bookIcon;
            w.bookParticle = bookParticle;
            w.settingsBtn = setting;
            w.pieceCountText = pieces;
            w.startBtn = start;
            w.zenIconBg = zenIcon;
            // Both look up roots built by the world; without them FindRoot returns null and
            // GetComponent on the missing UICamera throws NullReferenceException.
            w.bookModel = FindRoot("BookModel");
            w.uiCamera = FindRoot("UICamera").GetComponent<Camera>();
            w.googleIconBg = googleIcon;
            w.guideBtn = guide;
            w.zenBtnForShow = (RectTransform)zenFlash.transform;
            w.MusicBtn = music;
        }

        private static void BuildGame(GameObject canvas)
        {
            GameObject go = Widget(canvas, "GameWidget");
            GameObject pauseBtn = Kit.Child(go, "PauseBtn");
            Kit.Button(pauseBtn, "Pause");
            // Both start active: GameWidget's Start looks into them; pausing shows and hides them.
            GameObject exitBtn = Kit.Child(go, "ExitBtn");
            Kit.Button(exitBtn, "Exit");
            // Play gets a CanvasGroup created closed, then blocksRaycasts is set true, so it stays
            // unseen yet still catches taps.
            Button play = Kit.Button(go, "Play");
            Kit.Group(play.gameObject, false).blocksRaycasts = true;
            Kit.Animator(play.gameObject);

            // Two finger markers, each a closed group with a Light image child, handed to
            // GameWidget as RectTransforms.
            RectTransform left = Finger(go, "LeftFinger");
            RectTransform right = Finger(go, "RightFinger");
            Text hint = Kit.Text(go, "GuideHint", "");

            // The song panel's group starts closed; the icon sits inside the disc, and the Title
            // text is not kept by GameWidget.
            GameObject song = Kit.Child(go, "Song");
            CanvasGroup songCG = Kit.Group(song, false);
            Image disc = Kit.Image(song, "Disc");
            Image songIcon = Kit.Image(disc.gameObject, "SongIcon");
            Kit.Text(song, "Title", "");

            // The in-round help button the scene wires to GuideWidget.Open.
            Kit.Button(go, "Guide");

            // The on-screen stick, where the left thumb goes down.
            GameObject stickGo = Kit.Child(go, "Stick");
            // Placed from the screen size at build time, 10% across and 40% up: on a 1920 by 1080
            // screen the stick lands at (192, 432).
            stickGo.transform.position = new Vector3(Screen.width * 0.1f, Screen.height * 0.4f, 0);
            stickGo.AddComponent<Image>();
            WTouchStick stick = stickGo.AddComponent<WTouchStick>();
            stick.knob = (RectTransform)Kit.Image(stickGo, "Knob").transform;
            stick.radius = 100f;
            stickGo.AddComponent<KUGUIButton>();

            GameWidget w = go.AddComponent<GameWidget>();
            w.exitBtn = exitBtn;
            w.pauseBtn = pauseBtn;
            w.playBtn = play.gameObject;
            w.leftFinger = left;
            w.rightFinger = right;
            w.hint = hint;
            w.songCG = songCG;
            w.songIcon = songIcon;
        }

        private static RectTransform Finger(GameObject parent, string name)
        {
            GameObject finger = Kit.Child(parent, name);
            Kit.Group(finger, false);
            Kit.Image(finger, "Light");
            return (RectTransform)finger.transform;
        }

        /// <summary>
        /// The Pages and Words groups both start shown while the widget itself starts closed; the
        /// two border images and six sprites are all handed to BookWidget.
        /// </summary>
        private static void BuildBook(GameObject canvas, out Image shield)
        {
            GameObject go = Widget(canvas, "BookWidget");
            // Each of the three shields calls a different UIManager method: PostcardShieldClicked
            // here, ZenShieldClicked for Zen and SettingsCGHide for settings.
            shield = Shield(go, () => { UIManager.Instance.PostcardShieldClicked(); });

            GameObject pages = Kit.Child(go, "Pages");
            CanvasGroup pagesCG = Kit.Group(pages, true);
            GameObject bookBG = Kit.Child(pages, "BookBG");
            Image border1 = Kit.Image(bookBG, "Border1");
            Image border2 = Kit.Image(bookBG, "Border2");
            GameObject words = Kit.Child(bookBG, "Words");
            CanvasGroup wordsCG = Kit.Group(words, true);
            Text summary = Kit.Text(words, "Summary", "");
            Text content1 = Kit.Text(words, "Content1", "");
            Text content2 = Kit.Text(words, "Content2", "");

            GameObject marks = Kit.Child(go, "Bookmarks");
            List<CanvasGroup> bookmarks = new List<CanvasGroup>();
            // One bookmark per theme in the order Void, Tunnel, DeepSea, EX; each mark's group
            // starts shown and its button is named Bookmark plus the theme, such as
            // BookmarkDeepSea, and the list keeps that order.
            foreach (string theme in new[] { "Void", "Tunnel", "DeepSea", "EX" })
            {
                GameObject mark = Kit.Child(marks, "Mark" + theme);
                bookmarks.Add(Kit.Group(mark, true));
                Kit.Button(mark, "Bookmark" + theme);
            }
            Button video = Kit.Button(go, "Video", "");
            GameObject guide = Kit.Inactive(Kit.Child(go, "BookGuide"));
            Kit.Animator(guide);

            BookWidget w = go.AddComponent<BookWidget>();
            w.bookCG = pagesCG;
            w.bookmarkCGList = bookmarks;
            w.content1Text = content1;
            w.content2Text = content2;
            w.summaryText = summary;
            w.videoButton = video;
            w.border1 = border1;
            w.border2 = border2;
            w.manCorner = Kit.Sprite("ManCorner");
            w.womanCorner = Kit.Sprite("WomanCorner");
            w.thirdBorder = Kit.Sprite("ThirdBorder");
            w.point = Kit.Sprite("Point");
            w.pointDark = Kit.Sprite("PointDark");
            w.pointLight = Kit.Sprite("PointLight");
            w.textCG = wordsCG;
            w.bookBG = bookBG.transform;
            w.guideBtn = guide;
        }

        private static void BuildZen(GameObject canvas, out Image shield)
        {
            GameObject go = Widget(canvas, "ZenWidget");
            shield = Shield(go, () => { UIManager.Instance.ZenShieldClicked(); });

            GameObject points = Kit.Child(go, "Points");
            Kit.Image(points, "Ring");
            // The start button starts active (ZenWidget's Start looks into it) and unseen; the buy
            // and video masks lie over it while Zen is locked.
            Button start = Kit.Button(go, "Start");
            Kit.Group(start.gameObject, false).blocksRaycasts = true;
            Kit.Animator(start.gameObject);
            // Buy and Video masks start closed and WX and ZFB masks start shown; each is 320 by
            // 200 with one button named after it.
            RectTransform buy = Mask(go, "BuyMask", "Buy", false);
            RectTransform video = Mask(go, "VideoMask", "Video", false);
            buy.gameObject.AddComponent<Overlay>().over = new[] { start.gameObject };
            video.gameObject.AddComponent<Overlay>().over = new[] { start.gameObject };
            RectTransform wx = Mask(go, "WXMask", "WX", true);
            RectTransform zfb = Mask(go, "ZFBMask", "ZFB", true);

            GameObject hintBg = Kit.Child(go, "HintBg");
            Text buyHint = Kit.Text(hintBg, "BuyHint", "");
            Button hint = Kit.Button(go, "ZenHint");

            ZenWidget w = go.AddComponent<ZenWidget>();
            w.buyMask = buy;
            w.videoMask = video;
            w.WXMask = wx;
            w.ZFBMask = zfb;
            w.pointParent = points.transform;
            w.hintButton = hint;
            w.hintBg = (RectTransform)hintBg.transform;
            w.buyHintText = buyHint;
            w.startBtn = start;
        }

        /// <summary>
        /// Makes a 320 by 200 panel whose group state is set by shown, with one button of the given
        /// name and an empty label.
        /// </summary>
        private static RectTransform Mask(GameObject parent, string name, string button, bool shown)
        {
            GameObject mask = Kit.Child(parent, name);
            Kit.Rect(mask, 320, 200);
            Kit.Group(mask, shown);
            Kit.Button(mask, button, "");
            return (RectTransform)mask.transform;
        }

        private static void BuildSetting(GameObject canvas, out Image shield)
        {
            GameObject go = Widget(canvas, "SettingWidget");
            shield = Shield(go, () => { UIManager.Instance.SettingsCGHide(); });

            GameObject language = Kit.Child(go, "Language");
            ToggleGroup languageGroup = language.AddComponent<ToggleGroup>();
            // Defaults: English, SecureTouch and High are the toggles created on; YInverse has no
            // group and starts off; sensitivity starts at 0.375.
            Toggle english = Kit.Toggle(language, "English", languageGroup, true);
            Toggle simple = Kit.Toggle(language, "Simplified", languageGroup, false);
            Toggle traditional = Kit.Toggle(language, "Traditional", languageGroup, false);

            GameObject input = Kit.Child(go, "InputMode");
            ToggleGroup inputGroup = input.AddComponent<ToggleGroup>();
            Toggle touch = Kit.Toggle(input, "Touch", inputGroup, false);
            Toggle secure = Kit.Toggle(input, "SecureTouch", inputGroup, true);
            Toggle gyro = Kit.Toggle(input, "Gyro", inputGroup, false);
            Toggle yInverse = Kit.Toggle(go, "YInverse", null, false);
            Slider sensitivity = Kit.Slider(go, "Sensitivity", 0.375f);

            GameObject qualityGo = Kit.Child(go, "Quality");
            ToggleGroup qualityGroup = qualityGo.AddComponent<ToggleGroup>();
            Toggle high = Kit.Toggle(qualityGo, "High", qualityGroup, true);
            Toggle low = Kit.Toggle(qualityGo, "Low", qualityGroup, false);

            Button colorSetting = Kit.Button(go, "ColorSetting");
            Button restore = Kit.Button(go, "Restore");
            Button about = Kit.Button(go, "About");
            Button help = Kit.Button(go, "Help");
            Text version = Kit.Text(go, "Version", "");

            SettingWidget w = go.AddComponent<SettingWidget>();
            w.englishToggle = english;
            w.simpleToggle = simple;
            w.traditionalToggle = traditional;
            w.touchToggle = touch;
            w.secureTouchToggle = secure;
            w.gyroToggle = gyro;
            w.yInverseToggle = yInverse;
            w.sensitivitySlider = sensitivity;
            // The Low toggle is the one stored as performanceToggle, and High as qualityToggle.
            w.performanceToggle = low;
            w.qualityToggle = high;
            w.colorSettingButton = colorSetting;
            w.restoreButton = restore;
            w.aboutButton = about;
            w.helpButton = help;
            w.versionText = version;
        }

        private static void BuildColorSetting(GameObject canvas)
        {
            GameObject go = Widget(canvas, "ColorSettingWidget");
            // ColorSettingWidget wires its first child to Close.
            Kit.Button(go, "Close");
            Dictionary<string, Toggle> toggles = new Dictionary<string, Toggle>();
            // Eight colour toggles, all created on, each with its group shown and passed a null
            // group, unlike the language, input and quality toggles.
            foreach (string c in new[] { "Red", "Orange", "Yellow", "Green", "Cyan", "Blue", "Purple", "White" })
            {
                Toggle t = Kit.Toggle(go, c, null, true);
                Kit.Group(t.gameObject, true);
                toggles[c] = t;
            }
            MinMaxSlider saturation = MinMax(go, "Saturation");
            MinMaxSlider value = MinMax(go, "Value");

            // The dictionary only maps each name to its field here; a name missing from the loop
            // would throw KeyNotFoundException.
            ColorSettingWidget w = go.AddComponent<ColorSettingWidget>();
            w.redToggle = toggles["Red"];
            w.orangeToggle = toggles["Orange"];
            w.yellowToggle = toggles["Yellow"];
            w.greenToggle = toggles["Green"];
            w.cyanToggle = toggles["Cyan"];
            w.blueToggle = toggles["Blue"];
            w.purpleToggle = toggles["Purple"];
            w.whiteToggle = toggles["White"];
            w.saturationSlider = saturation;
            w.valueSlider = value;
        }

        public const float MinMaxWidth = 400f;

        /// <summary>
        /// The track, its Fill and the FillImage all share MinMaxWidth, 400, so the fill rect spans
        /// the whole track; the track is 40 tall and the fill 10. The two handles are bare children
        /// given to the slider.
        /// </summary>
        private static MinMaxSlider MinMax(GameObject parent, string name)
        {
            GameObject go = Kit.Child(parent, name);
            Kit.Rect(go, MinMaxWidth, 40);
            GameObject fill = Kit.Child(go, "Fill");
            Kit.Rect(fill, MinMaxWidth, 10);
            Kit.Rect(Kit.Image(fill, "FillImage").gameObject, MinMaxWidth, 10);
            MinMaxSliderHandle min = Kit.Child(go, "Min").AddComponent<MinMaxSliderHandle>();
            MinMaxSliderHandle max = Kit.Child(go, "Max").AddComponent<MinMaxSliderHandle>();
            MinMaxSlider s = go.AddComponent<MinMaxSlider>();
            s.minHandle = min;
            s.maxHandle = max;
            s.fillTrans = (RectTransform)fill.transform;
            return s;
        }

        private static void BuildMusic(GameObject canvas)
        {
            GameObject go = Widget(canvas, "MusicWidget");
            // MusicWidget wires its first child to Close.
            Kit.Button(go, "Close");
            Button album = Kit.Button(go, "Album");
            GameObject content = Kit.Child(go, "Content");

            MusicWidget w = go.AddComponent<MusicWidget>();
            w.albumBtn = album;
            w.content = content.transform;
            w.itemPrefab = MusicItemPrefab();
            // Both key arrays hold four entries, one per theme in the order used for the
            // bookmarks; every locked entry shares Music/Locked.
            w.locKeyArr = new[] { "Music/Locked", "Music/Locked", "Music/Locked", "Music/Locked" };
            w.unlockLocKeyArr = new[] { "Music/Void", "Music/Tunnel", "Music/DeepSea", "Music/EX" };
            w.rainPrefab = Kit.ParticlePrefab("Rain");
            // The rain mask is a separate prefab root with an Image, not a child of the widget.
            GameObject mask = EngineHost.CreatePrefab("RainMask");
            mask.AddComponent<Image>();
            w.rainMask = mask;
        }

        /// <summary>
        /// A gallery entry: a title with its side bars, and two tracks, each a play button with its
        /// icons and a label button that turns the track on or off.
        /// </summary>
        private static RectTransform MusicItemPrefab()
        {
            // Paths inside the item are root/CG/Toggle1 or Toggle2, each with Border/Checkmark,
            // MusicBG holding NormalIcon and PlayIcon, and Label with a Text and a Button; the
            // CanvasGroup is added to CG only after both tracks exist.
            GameObject root = EngineHost.CreatePrefab("MusicItem");
            Text title = Kit.Text(root, "Text", "");
            Kit.Image(title.gameObject, "ImageL");
            Kit.Image(title.gameObject, "ImageR");
            GameObject cg = Kit.Child(root, "CG");
            foreach (string t in new[] { "Toggle1", "Toggle2" })
            {
                GameObject toggle = Kit.Child(cg, t);
                Image border = Kit.Image(toggle, "Border");
                Kit.Image(border.gameObject, "Checkmark");
                Button play = Kit.Button(toggle, "MusicBG");
                Kit.Image(play.gameObject, "NormalIcon");
                Kit.Image(play.gameObject, "PlayIcon");
                GameObject label = Kit.Child(toggle, "Label");
                label.AddComponent<Text>();
                label.AddComponent<Button>();
            }
            cg.AddComponent<CanvasGroup>();
            return (RectTransform)root.transform;
        }

        private static void BuildGuide(GameObject canvas)
        {
            GameObject go = Widget(canvas, "GuideWidget");
            Text text = Kit.Text(go, "GuideText", "");
            GuideWidget w = go.AddComponent<GuideWidget>();
            w.hintText = text;
            // Keys and times pair by index, so each pair of arrays must be the same length; touch
            // has three steps at 3, 6 and 9, gyro two at 3 and 6.
            w.touchGuideData = Guide(new[] { "Guide/TouchHold", "Guide/TouchClimb", "Guide/TouchRoll" }, new[] { 3f, 6f, 9f });
            w.gyroGuideData = Guide(new[] { "Guide/GyroHold", "Guide/GyroTilt" }, new[] { 3f, 6f });
            // The game's own GameWidget holds the button that opens it.
            Button open = FindRoot("Canvas").Find("GameWidget/Guide").GetComponent<Button>();
            open.onClick.AddListener(w.Open);
        }

        private static GuideWidget.GuideData Guide(string[] keys, float[] ends)
        {
            GuideWidget.GuideData data = new GuideWidget.GuideData();
            data.guideStrKey = keys;
            data.guideStrDuration = ends;
            return data;
        }

        private static void BuildIndicator(GameObject canvas)
        {
            // The loading group starts closed and fades in and out with InOutSine.
            GameObject go = Widget(canvas, "IndicatorWidget");
            GameObject loading = Kit.Child(go, "Loading");
            CanvasGroup loadingCG = Kit.Group(loading, false);
            Kit.Image(loading, "Logo");
            IndicatorWidget w = go.AddComponent<IndicatorWidget>();
            w.loadingCG = loadingCG;
            w.fadeInEase = DG.Tweening.Ease.InOutSine;
            w.fadeOutEase = DG.Tweening.Ease.InOutSine;
        }

        private static void BuildHint(GameObject canvas)
        {
            // Only a button carrying its instruction text; HintWidget gets no fields from here.
            GameObject go = Widget(canvas, "HintWidget");
            Kit.Button(go, "Hint", "Hold the phone with two hands, a thumb at each side");
            go.AddComponent<HintWidget>();
        }

        /// <summary>
        /// Scans EngineHost.SceneObjects for the first object with this name and no parent, so a
        /// nested object of the same name is ignored; returns null when none matches.
        /// </summary>
        private static Transform FindRoot(string name)
        {
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                if (go.name == name && go.transform.parent == null)
                {
                    return go.transform;
                }
            }
            return null;
        }
    }
}
