/*
 * Fades and holds a TextMeshPro line of text as the main camera approaches it. Each frame, Update
 * measures the text's depth ahead of the camera and turns it into a fade value. That value is
 * scaled by how closely the text's rotation matches the plane's, and the result is written to the
 * face colour alpha. Once the text falls behind the camera, it is pinned just ahead of it for a
 * set time. With flowFlag set, Flow runs one second later: if the plane faced the text, it starts
 * a particle effect and has a timer strip the text one character at a time.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Weltavex
{
    public class FlowTextUnderCollision : MonoBehaviour
    {
        public ParticleSystem particle;
        public bool flowFlag = true; //飞机碰到之后，字是否会自动流动起来

        private Material _material;
        private Color _color = Color.white;
        private TextMeshPro _TMPRO;

        private bool _stayFlag;
        private float _stayTS; //开始计算字在飞机面前停留的时间
        private float _dot; //飞机的朝向跟当前字体的朝向 之间的关系
        private float _stayDuration; //字在飞机面前需要停留的时间

        private ParticleSystem _particleInstance;

        /// <summary>
        /// Uses _TMPRO, which OnEnable fills, so calling this before the component is enabled finds
        /// no text component.
        /// </summary>
        public void ChangeWords(string text)
        {
            _TMPRO.text = text;
        }

        private void Flow(WSimpleBundle bundle)
        {
            if (_dot > 0.5f) //比较正对飞机的时候，才会开始倒掉文字
            {
                int length = _TMPRO.text.Length;
                Vector3 startPos = new Vector3(-1.5f, 0, 0);
                if (_particleInstance == null)
                {
                    // Reuses one particle instance per text: spawned under this transform on first
                    // flow, and only repositioned after that.
                    _particleInstance = KPool.Spawn(particle, startPos, Quaternion.identity, transform);
                }
                else
                {
                    _particleInstance.transform.localPosition = startPos;
                }
                _particleInstance.Play();
                _particleInstance.transform.DOLocalMoveX(-1.5f, 1);
                // Spreads the character removal over roughly 0.3 seconds, passing the length
                // along; e.g. a 6-character text gives 0.05 second steps, each of which drops one
                // character through UpdateText.
                WTimerManager.AddTimer(0.3f / length, UpdateText, this, false, length);
            }
        }

        private void UpdateText(WSimpleBundle bundle)
        {
            _TMPRO.text = _TMPRO.text.Remove(_TMPRO.text.Length - 1, 1);
        }

        private void OnEnable()
        {
            _TMPRO = GetComponent<TextMeshPro>();
            // Each enable starts the text at its parent's origin.
            transform.localPosition = Vector3.zero;
        }

        private void Start()
        {
            // Renderer.material gives this object its own material instance, so the _FaceColor
            // changes in Update tint only this text.
            _material = GetComponent<MeshRenderer>().material;
        }

        private void Update()
        {
            // Depth ahead of the camera minus 4; e.g. text 14 units ahead gives z = 10, which the
            // branch below turns into interpolant 0.5, while z = 0 gives full strength.
            float z = transform.position.z - Camera.main.transform.position.z - 4;
            if (z < 100 && z > -10)
            {
                float interpolant = 1;
                if (z > 0)
                {
                    interpolant = 1 - z * 0.05f;

                    // Clearing the flag while the text is ahead lets the next pass behind the
                    // camera start a fresh stay.
                    _stayFlag = false;

                    // The absolute quaternion dot is 1 when the two rotations match and falls as
                    // they diverge; it is sampled only while the text is still ahead.
                    _dot = Mathf.Abs(Quaternion.Dot(PlaneController.Instance.transform.rotation, transform.rotation));
                }
                else
                {
                    // Without flowing, the text fades out as it goes behind: z = -1 gives 0.6 and
                    // z = -2.5 gives 0.
                    if (!flowFlag)
                        interpolant = 1 + z * 0.4f;

                    if (!_stayFlag)
                    {
                        // Runs once per stay, so Flow is scheduled a single time each time the
                        // text passes the camera.
                        _stayFlag = true;
                        _stayTS = Time.time;
                        if (flowFlag)
                        {
                            _stayDuration = 5;
                            WTimerManager.AddTimer(1f, Flow, this, false);
                        }
                        else
                        {
                            _stayDuration = 1;
                        }

                    }

                    if (_stayFlag && Time.time - _stayTS < _stayDuration)
                    {
                        // Pinning at camera z + 3.9 makes z equal -0.1, which keeps the text in
                        // this behind-camera branch for the whole stay.
                        transform.position = new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z + 3.9f);
                    }
                }

                // Lerp clamps the interpolant, so far text (say z = 50, interpolant -1.5) gets
                // alpha 0.
                float percent = Mathf.Lerp(0, 1, interpolant);
                // Below 0.2 the alignment counts as none, so badly turned text stays fully
                // transparent.
                if (_dot < 0.2f) _dot = 0;
                percent *= _dot;
                _color.a = percent;
                _material.SetColor("_FaceColor", _color);
            }
        }
    }
}
