/*
 * Drives the scene's look from game events. On a theme change it picks the matching RenderCFG,
 * snaps fog and camera background to black, then tweens them to a newly rolled colour and swaps
 * which particle group is active. A colour comes from a seed that indexes colorDefineArr:
 * GetNewColor picks an enabled seed different from the last one, and GetColorBySeed rolls a shade
 * inside that entry's limits and the global saturation/value bounds. Those bounds, the
 * colour-enable bitmask and the theme are static, loaded from PlayerPrefs in Awake and saved by
 * their setters. Static members reach through Instance, so they need Awake to have run.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
    public class RenderManager : MonoBehaviour
    {
        /// <summary>
        /// Each entry pairs a Background with a theme. ChangeTheme activates only the matching
        /// entries, and GetAvailableTheme builds the theme cycling order from this array's order.
        /// </summary>
        public ThemeCFG[] backgroundArr;
        /// <summary>
        /// ThemeChangeHandler takes the first entry whose theme equals the current one; if none
        /// matches, _currCFG keeps its previous value, or stays null.
        /// </summary>
        public RenderCFG[] CFGArr;
        [Header("顺序为赤橙黄绿青蓝紫白")]
        public ColorDefine[] colorDefineArr;
        /// <summary>
        /// Groups of particle systems selected either by theme or by music, according to
        /// basedOnMusic; ChangeParticle keeps at most one group switched on by selection.
        /// </summary>
        public ParticleCFG[] particleCFGArr;
        /// <summary>
        /// These four fields are written by the matching static setters so the values show on the
        /// component; nothing in this class reads them.
        /// </summary>
        public float saturationHighForWatch;
        public float saturationLowForWatch;
        public float ValueHighForWatch;
        public float ValueLowForWatch;

        private BlurBehind _blurBehind;
        private FxPro _fxPro;

        /// <summary>
        /// Set by ChangeColor(bool) and makes GetNewColor() return black while true.
        /// </summary>
        private bool _blackFlag;
        private Color _color;
        private RenderCFG _currCFG;
        /// <summary>
        /// Both fog tweens are kept so that ChangeFog can kill the running ones before starting new
        /// ones.
        /// </summary>
        private Tween _fogStartTween;
        private Tween _fogEndTween;
        /// <summary>
        /// -1 means no group has been switched on by ChangeParticle yet.
        /// </summary>
        private int _lastParticleCFGIndex = -1;
        /// <summary>
        /// Receives the unscaled colour and the tween duration, where 0 means the change was
        /// applied at once.
        /// </summary>
        public static Action<Color, float> ColorChange;
        public static Action<GameManager.ThemeEnum> ThemeChange;

        /// <summary>
        /// Defaults used when PlayerPrefs has no stored value.
        /// </summary>
        public const float Saturation_High = 0.7f;
        public const float Saturation_Low = 0.2f;
        public const float Value_High = 0.9f;
        public const float Value_Low = 0.7f;
        public static RenderManager Instance;
        /// <summary>
        /// The last colour passed to ChangeColor, including black.
        /// </summary>
        public static Color CurrColor;

        private static GameManager.ThemeEnum _CurrTheme;

        /// <summary>
        /// Bitmask in which bit i enables colorDefineArr[i]; the PlayerPrefs default of 255 sets
        /// bits 0 to 7, so all eight colours start enabled.
        /// </summary>
        private static int _ColorEnable;
        /// <summary>
        /// Seed of the last chosen colour; GetNewColor keeps drawing until it gets a different one.
        /// </summary>
        private static int _ColorSeed;
        private static float _SaturationHigh;
        private static float _SaturationLow;
        private static float _ValueHigh;
        private static float _ValueLow;

        /// <summary>
        /// A black request sets _color to black and leaves _ColorSeed untouched; otherwise a new
        /// colour and seed are rolled before delegating.
        /// </summary>
        private void ChangeColor(bool black = false, float duration = 0)
        {
            if (black)
            {
                _color = Color.black;
            }
            else
            {
                GetNewColor(out _color, out _ColorSeed);
            }
            _blackFlag = black;
            ChangeColor(_color, _ColorSeed, duration);
        }

        private void ChangeColor(Color color, int seed, float duration = 0)
        {
            // The bloom tint is a fresh roll from the static _ColorSeed rather than the color
            // argument, so it is another random shade of the same entry; callers must set
            // _ColorSeed first.
            if (color != Color.black)
            {
                _fxPro.BloomParams.BloomTint = GetColorBySeed(_ColorSeed);
                _fxPro.Init(false);
            }
            // Both tweens are linear, and a black target needs no special case because black times
            // any scale stays black. Color * float also scales alpha: with fogColorScale 0.75, (1,
            // 0.8, 0.4, 1) becomes (0.75, 0.6, 0.3, 0.75).
            if (duration > 0)
            {
                DOTween.To(() => RenderSettings.fogColor, x => RenderSettings.fogColor = x, color * _currCFG.fogColorScale, duration)
                    .SetEase(Ease.Linear);
                DOTween
                    .To(() => Camera.main.backgroundColor, x => Camera.main.backgroundColor = x, color * _currCFG.fogColorScale, duration)
                    .SetEase(Ease.Linear);
            }
            else
            {
                // Black is set as is, so this path never reads _currCFG and works before any theme
                // config has been chosen.
                if (color == Color.black)
                {
                    RenderSettings.fogColor = color;
                    Camera.main.backgroundColor = color;
                }
                else
                {
                    RenderSettings.fogColor = color * _currCFG.fogColorScale;
                    Camera.main.backgroundColor = color * _currCFG.fogColorScale;
                }
            }
            if (ColorChange != null)
            {
                ColorChange(color, duration);
            }
            CurrColor = color;
            // While black, the particles keep their previous colour.
            if (color != Color.black)
            {
                ChangeParticleColor(color);
            }
        }

        /// <summary>
        /// Killing both tweens first stops two tweens from driving the same distance at once.
        /// SetUpdate(true) runs them on unscaled time, so they still advance while Time.timeScale
        /// is 0.
        /// </summary>
        private void ChangeFog(float fogStart, float fogEnd, float duration, Ease ease = Ease.OutQuad)
        {
            _fogStartTween.Kill();
            _fogEndTween.Kill();
            _fogStartTween = DOTween.To(() => RenderSettings.fogStartDistance, x => RenderSettings.fogStartDistance = x, fogStart, duration).SetUpdate(true).SetEase(ease);
            _fogEndTween = DOTween.To(() => RenderSettings.fogEndDistance, x => RenderSettings.fogEndDistance = x, fogEnd, duration).SetUpdate(true).SetEase(ease);
        }

        /// <summary>
        /// The new group is enabled before the old one is disabled. Selecting the group that is
        /// already active does nothing, so its systems are not toggled.
        /// </summary>
        private void ChangeParticle(int index)
        {
            if (index != _lastParticleCFGIndex)
            {
                for (int a = 0; a < particleCFGArr[index].particleArr.Length; a++)
                {
                    particleCFGArr[index].particleArr[a].gameObject.SetActive(true);
                }
                if (_lastParticleCFGIndex != -1)
                {
                    for (int a = 0; a < particleCFGArr[_lastParticleCFGIndex].particleArr.Length; a++)
                    {
                        particleCFGArr[_lastParticleCFGIndex].particleArr[a].gameObject.SetActive(false);
                    }
                }
                _lastParticleCFGIndex = index;
            }
        }

        /// <summary>
        /// The first non-music group that lists the current theme wins; if none lists it, the
        /// active group stays as it is.
        /// </summary>
        private void ChangeParticleByTheme()
        {
            for (int a = 0; a < particleCFGArr.Length; a++)
            {
                if (!particleCFGArr[a].basedOnMusic)
                {
                    for (int b = 0; b < particleCFGArr[a].theme.Length; b++)
                    {
                        if (particleCFGArr[a].theme[b] == _CurrTheme)
                        {
                            ChangeParticle(a);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every system in every group gets the colour, active or not, so a group switched on later
        /// already matches.
        /// </summary>
        private void ChangeParticleColor(Color color)
        {
            for (int a = 0; a < particleCFGArr.Length; a++)
            {
                for (int b = 0; b < particleCFGArr[a].particleArr.Length; b++)
                {
                    particleCFGArr[a].particleArr[b].startColor = color;
                }
            }
        }
        /// <summary>
        /// Idle restores normal fog over startDuration, fades in a new colour over 1.2 s and picks
        /// the theme's particles. Ending closes the fog to the 0 to 0.1 range with InCubic.
        /// </summary>
        private void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    // Blur is only switched on here for High quality. Gaming always turns it off.
                    if (KQuality.Quality == KQuality.QualityEnum.High)
                    {
                        _blurBehind.enabled = true;
                    }
                    ChangeFog(_currCFG.normalFogStart, _currCFG.normalFogEnd, GameManager.Instance.startDuration);
                    ChangeColor(false, 1.2f);
                    ChangeParticleByTheme();
                    break;
                case GameManager.GameStatusEnum.Gaming:
                    _blurBehind.enabled = false;
                    break;
                case GameManager.GameStatusEnum.Ending:
                    ChangeFog(0, 0.1f, GameManager.Instance.endDuration, Ease.InCubic);
                    break;
            }
        }

        /// <summary>
        /// Hue comes from a random lerp between limit1 and limit2. Value is drawn between ValueLow
        /// + valueOffset and ValueHigh + valueOffset: with the defaults 0.7 and 0.9 and a
        /// valueOffset of 0.05, that gives [0.75, 0.95].
        /// </summary>
        private Color GetColorBySeed(int seed)
        {
            ColorDefine current = colorDefineArr[seed];
            Color color = Color.Lerp(current.limit1, current.limit2, UnityEngine.Random.Range(0, 1f));
            Vector3 hsv = color.RGBToHSV();
            // White keeps the saturation of its lerped limits so it does not gain
            // colour. Every other entry gets a random saturation between the global low and the
            // per-colour raised high.
            if (seed != (int)ColorTypeEnum.white)
                hsv.y = Mathf.Lerp(SaturationLow, SaturationHigh + current.saturationHighOffset, UnityEngine.Random.Range(0, 1f));

            // Mathf.Lerp clamps only t, so the offsets can push the value bounds outside those of
            // the global settings.
            hsv.z = Mathf.Lerp(ValueLow + current.valueOffset, ValueHigh + current.valueOffset, UnityEngine.Random.Range(0, 1f));
            color = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
            return color;
        }

        /// <summary>
        /// Mathf.Pow(2, a) yields bit a, so a mask of 5 (binary 101) enables indices 0 and 2.
        /// CurrColorArr is then rebuilt from the enabled entries' colorType values, in array order.
        /// </summary>
        private void RefreshColorEnable()
        {
            for (int a = 0; a < colorDefineArr.Length; a++)
            {
                int flag = (int)Mathf.Pow(2, a);
                colorDefineArr[a].enable = (_ColorEnable & flag) == flag;
            }
            CurrColorArr = new List<int>();
            for (int a = 0; a < colorDefineArr.Length; a++)
            {
                if (colorDefineArr[a].enable)
                {
                    CurrColorArr.Add((int)colorDefineArr[a].colorType);
                }
            }
        }

        /// <summary>
        /// Mirrors ChangeParticleByTheme but considers only basedOnMusic groups; the first group
        /// listing the music wins.
        /// </summary>
        private void MusicChangeHandler(AudioManager.MusicEnum music)
        {
            for (int a = 0; a < particleCFGArr.Length; a++)
            {
                if (particleCFGArr[a].basedOnMusic)
                {
                    for (int b = 0; b < particleCFGArr[a].music.Length; b++)
                    {
                        if (particleCFGArr[a].music[b] == music)
                        {
                            ChangeParticle(a);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both camera effects are toggled together. Returning to Idle can re-enable the blur on
        /// its own under High quality.
        /// </summary>
        private void QualityChangeHandler(KQuality.QualityEnum quality)
        {
            if (quality == KQuality.QualityEnum.High)
            {
                _fxPro.enabled = true;
                _blurBehind.enabled = true;
            }
            else
            {
                _fxPro.enabled = false;
                _blurBehind.enabled = false;
            }
        }

        /// <summary>
        /// The instant black call and the 0.8 s tween that follows make the new theme fade in from
        /// black. _currCFG must be chosen before the second call, which scales by fogColorScale.
        /// </summary>
        private void ThemeChangeHandler()
        {
            for (int a = 0; a < CFGArr.Length; a++)
            {
                if (CFGArr[a].theme == _CurrTheme)
                {
                    _currCFG = CFGArr[a];
                    break;
                }
            }
            ChangeColor(true);
            ChangeColor(false, 0.8f);
            ChangeParticleByTheme();
        }

        /// <summary>
        /// Instance is assigned first because the static members depend on it. _ColorEnable must be
        /// loaded before RefreshColorEnable builds CurrColorArr.
        /// </summary>
        void Awake()
        {
            Instance = this;
            _fxPro = Camera.main.GetComponent<FxPro>();
            _blurBehind = Camera.main.GetComponent<BlurBehind>();
            GameManager.GameStatusChange += GameStatusChangeHandler;
            KQuality.QualityChangeEvent += QualityChangeHandler;
            AudioManager.MusicChange += MusicChangeHandler;

            _ColorEnable = PlayerPrefs.GetInt("ColorEnable", 255);
            _CurrTheme = (GameManager.ThemeEnum)PlayerPrefs.GetInt("Theme", 0);
            RefreshColorEnable();
            _SaturationHigh = PlayerPrefs.GetFloat("SaturationHigh", Saturation_High);
            _SaturationLow = PlayerPrefs.GetFloat("SaturationLow", Saturation_Low);
            _ValueHigh = PlayerPrefs.GetFloat("ValueHigh", Value_High);
            _ValueLow = PlayerPrefs.GetFloat("ValueLow", Value_Low);

        }
        /// <summary>
        /// The fog starts closed and the colour black, and every particle system is switched off,
        /// so nothing shows until a status or theme change sets them up.
        /// </summary>
        void Start()
        {
            ChangeFog(0, 0.1f, 0);
            ChangeColor(true, 0f);
            for (int a = 0; a < particleCFGArr.Length; a++)
            {
                for (int b = 0; b < particleCFGArr[a].particleArr.Length; b++)
                {
                    particleCFGArr[a].particleArr[b].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// While Gaming, fog end moves from normalFogEnd towards nearestFogEnd as Progress grows:
        /// 190 and 70 at Progress 0.5 give 130. Writing it every frame overrides any fog-end tween.
        /// </summary>
        void Update()
        {
            if (_currCFG != null)
            {
                if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
                {
                    RenderSettings.fogEndDistance = Mathf.Lerp(_currCFG.normalFogEnd, _currCFG.nearestFogEnd, GameManager.Progress);
                }
            }
        }

        [Serializable]
        public class ThemeCFG
        {
            public Background background;
            public GameManager.ThemeEnum theme;
        }

        [Serializable]
        public class RenderCFG
        {
            /// <summary>
            /// Defaults for values not set in the Inspector; nearestFogEnd is the fog end reached
            /// at full Progress.
            /// </summary>
            public float fogColorScale = 0.75f;
            public GameManager.ThemeEnum theme;
            public float nearestFogEnd = 70;
            public float normalFogStart;
            public float normalFogEnd = 190;
        }

        [Serializable]
        public class ColorDefine
        {
            public ColorTypeEnum colorType;
            /// <summary>
            /// Overwritten by RefreshColorEnable from the bitmask, so any value set in the
            /// Inspector is replaced in Awake.
            /// </summary>
            public bool enable;
            public Color limit1;
            public Color limit2;
            public float saturationHighOffset;
            public float valueOffset;
        }

        /// <summary>
        /// The values 0 to 7 serve both as seeds and as bit positions in the enable mask.
        /// </summary>
        public enum ColorTypeEnum
        {
            red,
            orange,
            yellow,
            green,
            cyan,
            blue,
            purple,
            white
        }

        [Serializable]
        public class ParticleCFG
        {
            /// <summary>
            /// When true, the group is chosen from music; otherwise it is chosen from theme.
            /// </summary>
            public bool basedOnMusic;
            public AudioManager.MusicEnum[] music;
            public ParticleSystem[] particleArr;
            public GameManager.ThemeEnum[] theme;
        }

        /// <summary>
        /// Seeds of the enabled colours, rebuilt by RefreshColorEnable.
        /// </summary>
        public static List<int> CurrColorArr { get; private set; }

        /// <summary>
        /// The setter acts only on a real change: it rebuilds CurrColorArr through Instance and
        /// then saves the mask to PlayerPrefs.
        /// </summary>
        public static int ColorEnable
        {
            get { return _ColorEnable; }
            set
            {
                if (value != _ColorEnable)
                {
                    _ColorEnable = value;
                    Instance.RefreshColorEnable();
                    PlayerPrefs.SetInt("ColorEnable", _ColorEnable);
                }
            }
        }

        /// <summary>
        /// A new bound affects only the next rolled colour; the current colour is left as it is.
        /// </summary>
        public static float SaturationHigh
        {
            get { return _SaturationHigh; }
            set
            {
                if (value != _SaturationHigh)
                {
                    _SaturationHigh = value;
                    Instance.saturationHighForWatch = value;
                    PlayerPrefs.SetFloat("SaturationHigh", _SaturationHigh);
                }
            }
        }
        public static float SaturationLow
        {
            get { return _SaturationLow; }
            set
            {
                if (value != _SaturationLow)
                {
                    _SaturationLow = value;
                    Instance.saturationLowForWatch = value;
                    PlayerPrefs.SetFloat("SaturationLow", _SaturationLow);
                }
            }
        }

        public static GameManager.ThemeEnum CurrTheme
        {
            get { return _CurrTheme; }
        }

        public static float ValueHigh
        {
            get { return _ValueHigh; }
            set
            {
                if (value != _ValueHigh)
                {
                    _ValueHigh = value;
                    Instance.ValueHighForWatch = value;
                    PlayerPrefs.SetFloat("ValueHigh", _ValueHigh);
                }
            }
        }

        public static float ValueLow
        {
            get { return _ValueLow; }
            set
            {
                if (value != _ValueLow)
                {
                    _ValueLow = value;
                    Instance.ValueLowForWatch = value;
                    PlayerPrefs.SetFloat("ValueLow", _ValueLow);
                }
            }
        }

        /// <summary>
        /// Null and EX are ignored. The theme is saved only when it differs, but the event, the
        /// colour fade and the background toggle run on every valid call, so reselecting the
        /// current theme still fades it in again.
        /// </summary>
        public static void ChangeTheme(GameManager.ThemeEnum theme)
        {
            if (theme != GameManager.ThemeEnum.Null && theme != GameManager.ThemeEnum.EX)
            {
                if (_CurrTheme != theme)
                {
                    _CurrTheme = theme;
                    PlayerPrefs.SetInt("Theme", (int) _CurrTheme);
                }
                if (ThemeChange != null)
                {
                    ThemeChange(_CurrTheme);
                }
                Instance.ThemeChangeHandler();
                for (int a = 0; a < Instance.backgroundArr.Length; a++)
                {
                    Instance.backgroundArr[a].background.SetBackgroundActive(Instance.backgroundArr[a].theme == _CurrTheme);
                }
            }
        }

        /// <summary>
        /// Rolls no new seed: it returns another shade of the current seed, or black while
        /// _blackFlag is set.
        /// </summary>
        public static Color GetNewColor()
        {
            if (Instance._blackFlag)
            {
                return Color.black;
            }
            else
            {
                return Instance.GetColorBySeed(_ColorSeed);
            }
        }

        /// <summary>
        /// In the editor the list is rebuilt first, so Inspector edits to enable take effect.
        /// CurrColorArr needs at least one seed, since index 0 is read unconditionally; if it has
        /// two or more, draws repeat until one differs from _ColorSeed. With {0, 3} and a last seed
        /// of 3, the result is always 0.
        /// </summary>
        public static void GetNewColor(out Color color, out int seed)
        {
            if (Application.isEditor)
            {
                Instance.RefreshColorEnable();
            }
            int newSeed = CurrColorArr[0];
            if (CurrColorArr.Count > 1)
            {
                do
                {
                    int a = UnityEngine.Random.Range(0, CurrColorArr.Count);
                    newSeed = CurrColorArr[a];
                } while (newSeed == _ColorSeed);
            }
            seed = newSeed;
            color = Instance.GetColorBySeed(seed);
        }

        /// <summary>
        /// Wraps to the first theme once the current one is at or past the last one. If the current
        /// theme is not in the list, IndexOf returns -1 and index 0 is chosen. The comparisons use
        /// enum values, so they match the list's ends only when backgroundArr is sorted by theme.
        /// </summary>
        public static void NextTheme()
        {
            if (PiecesManager.LastUnlockedTheme == GameManager.ThemeEnum.Null)
            {
                return;
            }
            List<GameManager.ThemeEnum> availableTheme = GetAvailableTheme();
            if (_CurrTheme >= availableTheme[availableTheme.Count - 1])
            {
                ChangeTheme(availableTheme[0]);
            }
            else
            {
                ChangeTheme(availableTheme[availableTheme.IndexOf(_CurrTheme) + 1]);
            }
        }

        /// <summary>
        /// Mirrors NextTheme in reverse, wrapping from the first available theme to the last.
        /// </summary>
        public static void PrevTheme()
        {
            if (PiecesManager.LastUnlockedTheme == GameManager.ThemeEnum.Null)
            {
                return;
            }
            List<GameManager.ThemeEnum> availableTheme = GetAvailableTheme();
            if (_CurrTheme <= availableTheme[0])
            {
                ChangeTheme(availableTheme[availableTheme.Count - 1]);
            }
            else
            {
                ChangeTheme(availableTheme[availableTheme.IndexOf(_CurrTheme) - 1]);
            }
        }

        /// <summary>
        /// Stores the new seed, then tweens to it over 1 s. Unlike ChangeColor(bool), it does not
        /// change _blackFlag.
        /// </summary>
        public static void RechangeColor()
        {
            Color color;
            GetNewColor(out color, out _ColorSeed);
            RechangeColor(color, _ColorSeed);
        }

        /// <summary>
        /// _ColorSeed is set before the call because ChangeColor reads the static seed for the
        /// bloom tint.
        /// </summary>
        public static void RechangeColor(Color color, int seed)
        {
            _ColorSeed = seed;
            Instance.ChangeColor(color, seed, 1f);
        }

        /// <summary>
        /// Keeps every background whose theme is at or below LastUnlockedTheme by enum value, in
        /// array order; duplicate themes are kept.
        /// </summary>
        private static List<GameManager.ThemeEnum> GetAvailableTheme()
        {
            List<GameManager.ThemeEnum> temp = new List<GameManager.ThemeEnum>();
            for (int a = 0; a < Instance.backgroundArr.Length; a++)
            {
                if (Instance.backgroundArr[a].theme <= PiecesManager.LastUnlockedTheme)
                {
                    temp.Add(Instance.backgroundArr[a].theme);
                }
            }
            return temp;
        }
    }
}
