/*
 * Runs the in-game HUD: panel fades, the pause, play and exit buttons, a song banner and a timed
 * hint line. While the touch guide is on, Update watches CollisionSpawner's current collision.
 * Once a collision comes within 60 units, GuideCal picks finger targets and a duration, and
 * GuideMove tweens two on-screen fingers toward them. After that time the fingers return to the
 * middle, and each frame their heights are fed to InputManager.TouchInputCal to fill GuideInput.
 * Open has to run first, since it sets the middle height and range that the targets are built
 * from.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Weltavex
{
    public class GameWidget : MonoBehaviour
    {
        #region 公开属性和事件


        public static GameWidget Instance;

        public float aidRotFactor;
        public float aidPosFactor;

        public GameObject exitBtn;
        public RectTransform leftFinger;
        public GameObject pauseBtn;
        public GameObject playBtn;
        public RectTransform rightFinger;
        public Text hint;
        public CanvasGroup songCG;
        public Image songIcon;

        #endregion 公开属性和事件

        #region 私有属性和事件

        /// <summary>
        /// The collision the guide was last computed for; Update compares against it so that
        /// GuideCal runs once per collision.
        /// </summary>
        private Transform _collisionTrans;

        private float _leftTargetY;
        private float _rightTargetY;

        private float _guideTS;
        private float _guideDuration;

        /// <summary>
        /// Half of the vertical input range, in UI units; every finger target is _midY plus or
        /// minus this value.
        /// </summary>
        private float _aidYRange;

        private CanvasGroup _cg;

        private CanvasGroup _leftCG;

        private float _midY;

        private CanvasGroup _rightCG;

        private Vector2 _leftFingerPos;
        private Vector2 _rightFingerPos;
        private Image _leftLight;
        private Image _rightLight;
        private int _hintIndex;

        private Animator _playBtnAnimator;
        private Vector2 _targetV2;
        public static Vector2 GuideInput;
        /// <summary>
        /// Real time of the last pause, which lets ExitClicked ignore a click that comes too soon
        /// after pausing.
        /// </summary>
        private float _pauseTS;

        public float rotRange = 0.6f;
        public float posRange = 0.4f;
        public float inputX = 150f;
        public float lerpFactor = 0.3f;
        public float tempF = 10f;

        #endregion 私有属性和事件

        #region Methods 公开方法和Unity方法

        public void Close()
        {
            _cg.DOFade(0f, 0.5f);
            _cg.blocksRaycasts = false;

            if (GameManager.ShowTouchGuide)
            {
                _leftCG.DOFade(0f, 0.5f);
                _rightCG.DOFade(0f, 0.5f);

                ChangeHint(string.Empty);
            }
        }


        public void Open()
        {
            _cg.DOFade(1f, 0.5f);
            _cg.blocksRaycasts = true;

            hint.text = string.Empty;

            if (GameManager.ShowTouchGuide)
            {
                _leftCG.alpha = 1;
                _rightCG.alpha = 1;

                // InputManager reports these in screen units, so ScreenToUIFactor puts them in the
                // fingers' anchoredPosition space.
                _aidYRange = InputManager.YHalf * UIManager.ScreenToUIFactor;
                _midY = InputManager.YMiddle * UIManager.ScreenToUIFactor;

                // The left finger sits at +inputX and the right at -inputX.
                leftFinger.anchoredPosition = new Vector2(inputX, _midY);
                rightFinger.anchoredPosition = new Vector2(-inputX, _midY);

                ChangeHint(ScriptLocalization.Guide.CannotInput);
            }

            // 保险设置
            playBtn.SetActive(false);
        }

        public void ShowMusic(AudioManager.Music music)
        {
            var songImage = songCG.GetComponentInChildren<Image>();
            songImage.transform.localEulerAngles = Vector3.zero;
            songIcon.sprite = music.playIcon;
            songCG.GetComponentInChildren<Text>().text = music.name;

            songImage.transform.DOKill();
            songCG.DOKill();

            songCG.alpha = 0;
            // Both fades start now: the fade-in takes 2 s, and the fade-out waits 5 s and then
            // lasts 1 s, so the banner is gone at 6 s.
            songCG.DOFade(1f, 2f);
            songCG.DOFade(0f, 1f).SetDelay(5f);

            // Turns the icon a further -180 degrees every 8 s at a steady rate, with no end, until
            // the next ShowMusic kills it.
            songImage.transform.DOLocalRotate(new Vector3(0f, 0f, -180f), 8f)
                .SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Cross-fades the hint: 0.3 s out, then the text is swapped, then 0.3 s back in. A
        /// separate tween fades it out again from 3 s, so each hint shows for about 2.4 s. DOKill
        /// drops the pending swap from any earlier call, so only the latest text appears.
        /// </summary>
        private void ChangeHint(string text)
        {
            hint.DOKill();
            hint.DOFade(0f, 0.3f).OnComplete(() =>
            {
                hint.text = text;
                hint.DOFade(1f, 0.3f);
            });
            hint.DOFade(0f, 0.3f).SetDelay(3f);
        }

        /// <summary>
        /// Acts only during a game and ignores clicks less than 1 s after PauseClicked;
        /// realtimeSinceStartup is not affected by Time.timeScale. Pause is cleared before End is
        /// called.
        /// </summary>
        private void ExitClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming &&
                Time.realtimeSinceStartup - _pauseTS > 1f)
            {
                GameManager.Pause = false;

                GameManager.End("Exit");
            }
        }

        /// <summary>
        /// Shows the exit button only while paused and the pause button only while running.
        /// SetUpdate(true) lets the play-button fade run independent of Time.timeScale.
        /// </summary>
        private void GamePauseHandler(bool pause)
        {
            exitBtn.SetActive(pause);
            pauseBtn.SetActive(!pause);

            if (pause)
            {
                playBtn.GetComponent<CanvasGroup>().DOKill();
                playBtn.SetActive(true);
                playBtn.GetComponent<CanvasGroup>().DOFade(1f, 0.5f).SetUpdate(true);

                _playBtnAnimator.Play("Idle");
            }
        }

        /// <summary>
        /// Chooses between a rotation case, where the fingers move in opposite directions, and a
        /// vertical-shift case, where both move the same way. It then sets the targets and the
        /// duration and shows the next hint.
        /// </summary>
        private void GuideCal()
        {
            _collisionTrans = CollisionSpawner.Instance.currCollision.transform;

            _guideTS = Time.time;

            var angleDiff = PlaneController.Instance.transform.eulerAngles.z -
                            CollisionSpawner.Instance.currCollision.transform.eulerAngles.z;
            // Folds the difference into [-90, 90]. For example, 170 becomes -10 and -100 becomes
            // 80, because a turn of 180 degrees lines up the same way.
            angleDiff %= 180f;
            if (angleDiff < 0f && Mathf.Abs(angleDiff) > 90f)
            {
                angleDiff += 180f;
            }
            else if (angleDiff > 0f && Mathf.Abs(angleDiff) > 90f)
            {
                angleDiff -= 180f;
            }

            var posDiff = PlaneController.Instance.transform.position -
                          CollisionSpawner.Instance.currCollision.transform.position;

            // The plane's offset from the collision, measured along the plane's own up axis;
            // YInverse flips its sign, which swaps the finger direction chosen below.
            var dot = Vector3.Dot(PlaneController.Instance.transform.up, posDiff);

            if (InputManager.YInverse)
            {
                dot = -dot;
            }


            // Compares the angle in degrees divided by π with the offset. For example, a 30 degree
            // difference gives about 9.55, so an offset of 5 takes the rotation branch and an
            // offset of 12 takes the shift branch.
            if (Mathf.Abs(angleDiff / Mathf.PI) > Mathf.Abs(dot))
            {
                if (angleDiff > 0f)
                {
                    _leftTargetY = _midY + _aidYRange;
                    _rightTargetY = _midY - _aidYRange;
                }
                else
                {
                    _leftTargetY = _midY - _aidYRange;
                    _rightTargetY = _midY + _aidYRange;
                }


                // For example, 30 degrees at a rotationSpeed of 60 gives 30 / 60 × 0.5 = 0.25 s.
                _guideDuration = Mathf.Abs(angleDiff) / PlaneController.Instance.rotationSpeed * 0.5f;
            }
            else
            {
                if (dot > 0f)
                {
                    _leftTargetY = _midY - _aidYRange;
                    _rightTargetY = _midY - _aidYRange;
                }
                else
                {
                    _leftTargetY = _midY + _aidYRange;
                    _rightTargetY = _midY + _aidYRange;
                }


                // For example, an offset of 10 at a yMoveSpeed of 5 gives 10 / 5 × 0.8 = 1.6 s.
                _guideDuration = Mathf.Abs(dot) / PlaneController.Instance.yMoveSpeed * 0.8f;
            }
            RefreshHint();
        }


        private void GuideEnd(WSimpleBundle bundle)
        {
            _leftCG.DOFade(0f, 2f);
            _rightCG.DOFade(0f, 2f);
            ChangeHint(ScriptLocalization.Guide.GuideHint);
        }

        /// <summary>
        /// DOKill restarts both moves from where the fingers are now. A return move takes 80% of
        /// _guideDuration, and the lights dim to half once the left finger arrives.
        /// </summary>
        private void GuideMove(bool returnFlag)
        {
            var duration = _guideDuration;
            if (returnFlag)
                duration *= 0.8f;
            leftFinger.DOKill();
            leftFinger.DOAnchorPosY(_leftTargetY, duration).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    _leftLight.DOFade(0.5f, 0.5f);
                    _rightLight.DOFade(0.5f, 0.5f);
                });
            _leftLight.DOFade(1f, 0.5f);
            rightFinger.DOKill();
            rightFinger.DOAnchorPosY(_rightTargetY, duration).SetEase(Ease.Linear);
            _rightLight.DOFade(1f, 0.5f);
        }

        private void PauseClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming && !GameManager.Pause)
            {
                GameManager.Pause = true;
                _pauseTS = Time.realtimeSinceStartup;
            }
        }

        private void PlayClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming && GameManager.Pause)
            {
                GameManager.Pause = false;

                _playBtnAnimator.Play("Click");
                playBtn.GetComponent<CanvasGroup>()
                    .DOFade(0f, 0.5f)
                    .SetUpdate(true)
                    .OnComplete(delegate { playBtn.SetActive(false); });
            }
        }

        /// <summary>
        /// Gives hints in the order up, down, left, right. From the fifth call on, no case matches
        /// and the current hint stays, while the index keeps rising.
        /// </summary>
        private void RefreshHint()
        {
            switch (_hintIndex)
            {
                case 0:
                    ChangeHint(ScriptLocalization.Guide.Up);
                    break;
                case 1:
                    ChangeHint(ScriptLocalization.Guide.Down);
                    break;
                case 2:
                    ChangeHint(ScriptLocalization.Guide.Left);
                    break;
                case 3:
                    ChangeHint(ScriptLocalization.Guide.Right);
                    break;
            }

            _hintIndex++;
        }

        private void Start()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();

            GameManager.GamePause += GamePauseHandler;

            exitBtn.GetComponentInChildren<Button>().onClick.AddListener(ExitClicked);
            pauseBtn.GetComponentInChildren<Button>().onClick.AddListener(PauseClicked);
            playBtn.GetComponent<Button>().onClick.AddListener(PlayClicked);

            _leftCG = leftFinger.GetComponent<CanvasGroup>();
            _rightCG = rightFinger.GetComponent<CanvasGroup>();

            _leftLight = leftFinger.GetComponentInChildren<Image>();
            _rightLight = rightFinger.GetComponentInChildren<Image>();

            _playBtnAnimator = playBtn.GetComponentInChildren<Animator>();
        }

        private void Update()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                if (GameManager.ShowTouchGuide && CollisionSpawner.Instance.currCollision != null)
                {
                    // A new collision triggers the guide only when it is less than 60 units ahead
                    // along z; until then nothing is recomputed.
                    if (CollisionSpawner.Instance.currCollision.transform != _collisionTrans)
                    {
                        if (CollisionSpawner.Instance.currCollision.transform.position.z -
                            PlaneController.Instance.transform.position.z < 60f)
                        {
                            GuideCal();
                            GuideMove(false);
                        }
                    }
                    else
                    {
                        // This check stays true on later frames, so the return move is restarted
                        // every frame until a new collision arrives.
                        if (Time.time - _guideTS > _guideDuration)
                        {
                            _leftTargetY = _midY;
                            _rightTargetY = _midY;
                            GuideMove(true);
                        }
                    }

                    // Tilts each finger in proportion to its height: a y equal to _aidYRange gives
                    // 20 degrees on the left finger and -20 on the right.
                    var targetAngle = leftFinger.anchoredPosition.y / _aidYRange * 20f;
                    leftFinger.transform.localEulerAngles = new Vector3(0, 0, targetAngle);
                    targetAngle = rightFinger.anchoredPosition.y / _aidYRange * -20f;
                    rightFinger.transform.localEulerAngles = new Vector3(0, 0, targetAngle);
                    // Only the y of these positions is ever written, so x stays at zero; the
                    // heights go back to screen units before TouchInputCal uses them.
                    _leftFingerPos.y = leftFinger.anchoredPosition.y * UIManager.UIToScreenFactor;
                    _rightFingerPos.y = rightFinger.anchoredPosition.y * UIManager.UIToScreenFactor;
                    GuideInput = InputManager.TouchInputCal(_leftFingerPos, _rightFingerPos);

                    // Switching ShowTouchGuide off also stops this branch from running again, so
                    // GuideEnd is scheduled only once, one second later.
                    if (GameManager.Score == CollisionSpawner.Instance.guideCollisionArr.Length)
                    {
                        GameManager.ShowTouchGuide = false;
                        WTimerManager.AddTimer(1f, GuideEnd, this);
                    }
                }
            }
        }

        #endregion Methods 公开方法和Unity方法
    }
}
