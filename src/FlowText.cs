/*
 * Shows one piece's localized summary as floating text that reacts to the plane. While the text is
 * ahead of the plane, FixedUpdate pulls it toward a point above the plane. When the plane reaches
 * it, a one-time step reveals the text, unlocks the piece, tweens the font material and schedules
 * Flow after fadeDuration. Flow places a particle emitter at the text's far end and starts a timer
 * that erases characters from the end. SetParticle sweeps the emitter back and schedules
 * ChangeColor after flowDuration.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

namespace Weltavex
{
    public class FlowText : MonoBehaviour
    {
        public ParticleSystem disParticle;
        public float chineseCharacterSpacing = 0.3f;
        public float englishCharacterSpacing = 0.143f;
        public float forwardZ = 1f;
        public float flowDuration = 1.5f;
        public float fadeDuration = 2f;
        public float disappearDuration = 2f;
        public float scale = 10;
        [HideInInspector]
        public string pieceKey;

        private ParticleSystem _particleInstance;
        private bool _stayFlag;
        private float _stayTS;
        private Vector3 _planePos;
        public TMPro.TextMeshPro TMPRO;
        private Color _renderColor;
        private int _colorSeed;

        public void ChangeWords(GameDataEditor.GDEPieceData piece)
        {
            pieceKey = piece.Key;
            // Language codes other than these three leave the previous text in place.
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "en-US":
                    TMPRO.text = piece.EnglishSummary;
                    break;
                case "zh-CN":
                    TMPRO.text = piece.ChineseSummary;
                    break;
                case "zh-TW":
                    TMPRO.text = piece.TraditionalSummary;
                    break;
            }

            // Alpha 0 keeps the text hidden until the plane reaches it; FixedUpdate then sets it
            // back to 1.
            TMPRO.alpha = 0;
        }

        void ChangeColor(WSimpleBundle bundle)
        {
            RenderManager.RechangeColor(_renderColor, _colorSeed);
        }

        void Flow(WSimpleBundle bundle)
        {
            var length = TMPRO.text.Length;
            // The emitter starts at -1.5 plus one spacing per character. Ten characters give -0.07
            // in English (0.143 each) or 1.5 otherwise (0.3 each), and SetParticle then moves it
            // back to -1.5 over one second.
            var spawnPos = new Vector3(-1.5f, 0, 0);
            if (LocalizationManager.CurrentLanguageCode.Equals("en-US"))
            {
                spawnPos.x += length * englishCharacterSpacing;
            }
            else
            {
                spawnPos.x += length * chineseCharacterSpacing;
            }
            
            if (_particleInstance == null)
            {
                _particleInstance = KPool.Spawn(disParticle, spawnPos, Quaternion.identity, transform);
            }
            else
            {
                _particleInstance.transform.localPosition = spawnPos;
            }

            SetParticle();

            // The interval is 0.3 seconds divided by the character count, so 10 characters give
            // 0.03 s; the length is also passed as the timer's last argument.
            WTimerManager.AddTimer(0.3f / length, UpdateText, this, false, length);

            AudioManager.PlayGetPiece();
        }

        void SetParticle()
        {
            _particleInstance.transform.DOLocalMoveX(-1.5f, 1f);
            var colorOverLifetime = _particleInstance.colorOverLifetime;
            colorOverLifetime.enabled = true;

            // Particles blend from the current render color to the newly drawn one by mid-life,
            // stay opaque until mid-life and fade out by the end. ChangeColor later passes the
            // drawn color and seed to RechangeColor.
            var grad = new Gradient();
            RenderManager.GetNewColor(out _renderColor, out _colorSeed);
            grad.SetKeys(
                new[]
                {
                    new GradientColorKey(RenderManager.CurrColor, 0f),
                    new GradientColorKey(_renderColor, 0.5f),
                },
                new[]
                {
                    new GradientAlphaKey(1, .5f),
                    new GradientAlphaKey(0, 1f)
                }
            );
            
            colorOverLifetime.color = new ParticleSystem.MinMaxGradient(grad);
            _particleInstance.Play();

            WTimerManager.AddTimer(flowDuration, ChangeColor, this);
        }
        
        void UpdateText(WSimpleBundle bundle)
        {
            // Each call drops the last character, so repeated timer calls erase the text from its
            // end.
            TMPRO.text = TMPRO.text.Remove(TMPRO.text.Length-1, 1);
        }

        void FixedUpdate()
        {
            // Only reacts while the text is within 100 units ahead of the plane and 10 units behind
            // it, offset by forwardZ.
            var dZ = transform.position.z - PlaneController.Instance.transform.position.z - forwardZ;
            if (dZ < 100 && dZ > -10)
            {
                _planePos = PlaneController.Instance.transform.position;
                _planePos += PlaneController.Instance.transform.up;
                
                if (dZ > 0)
                {
                    // Clearing the flag whenever the text is ahead lets the one-time reveal below
                    // run again the next time the plane reaches it.
                    _stayFlag = false;
                    
                    // Keeping the text's own z means only x and y chase the point one unit along
                    // the plane's up, closing 30% of the gap each fixed step.
                    _planePos.z = transform.position.z;
                    transform.position = Vector3.Lerp(transform.position, _planePos, 0.3f);
                    transform.localRotation = Quaternion.Lerp(transform.localRotation, PlaneController.Instance.transform.rotation, 0.3f);
                }
                else
                {
                    if (!_stayFlag)
                    {
                        _stayFlag = true;
                        _stayTS = Time.time;
                        
                        // fontSharedMaterial is shared by every text that uses that material, so
                        // these values and the tweens below affect all of those texts.
                        TMPRO.fontSharedMaterial.SetFloat(TextSpawner.DilateHash, -1);
                        TMPRO.fontSharedMaterial.SetFloat(TextSpawner.UnderlayHash, -1);
                        
                        TMPRO.alpha = 1f;
                        WTimerManager.AddTimer(fadeDuration, Flow, this);
                        // The game type switches to About only when this call reports an unlock
                        // and the key matches PiecesManager.LastPieceKey.
                        if (PiecesManager.UnlockPiece(pieceKey))
                        {
                            if (pieceKey.Equals(PiecesManager.LastPieceKey))
                            {
                                GameManager.CurrGameType = GameManager.GameTypeEnum.About;
                            }
                        }

                        // DOKill stops earlier tweens on the shared material so they don't fight
                        // the new ones. Face dilation then goes to 0 over the first half of
                        // fadeDuration, and underlay dilation goes to 1 over the second half.
                        TMPRO.fontSharedMaterial.DOKill();
                        TMPRO.fontSharedMaterial.DOFloat(0, "_FaceDilate", fadeDuration*0.5f).SetEase(Ease.Linear);
                        TMPRO.fontSharedMaterial.DOFloat(1, "_UnderlayDilate", fadeDuration*0.5f).SetDelay(fadeDuration*0.5f).SetEase(Ease.Linear);
                    }
                    // For fade + flow + disappear seconds (5.5 s with the defaults), the text is
                    // pinned forwardZ ahead of the point above the plane. It turns with the plane
                    // only for the first fade + flow seconds (3.5 s), and after the window it is
                    // left where it is.
                    if (_stayFlag && (Time.time - _stayTS < fadeDuration + flowDuration+disappearDuration))
                    {
                        if (Time.time - _stayTS < fadeDuration + flowDuration)
                        {
                            transform.localRotation = Quaternion.Lerp(transform.localRotation,
                                PlaneController.Instance.transform.rotation, 0.3f);
                        }
                        _planePos.z += forwardZ;
                        transform.position = _planePos;
                    }
                }
            }
        }
    }
}
