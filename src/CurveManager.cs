/*
 * Drives the curved-world bend. While the status is Gaming, Update eases the bend from the
 * previous random target to the current one over changeInterval seconds, holds it for
 * stayDuration, then ChangeBend draws a new target within ±xRange and ±yRange. GameManager status
 * events restart the timer on Idle and Gaming and apply a fresh bend at once on Ending. Start
 * publishes Instance so GameManager.InitIdle can apply the first bend.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;
namespace Weltavex
{
    public class CurveManager : MonoBehaviour
    {
        public static CurveManager Instance;

        public float changeInterval = 10f;
        public float stayDuration = 10f;
        public float xRange = 1f;
        public float yRange = 2f;

        private Vector2 _bendV2;
        private float _changeTS;
        private Vector2 _lastBendV2;

        public void ChangeImmediately()
        {
            // Setting the previous and current targets to the same value makes Update's lerp hold
            // this bend flat until the next ChangeBend, instead of easing back from an older
            // value.
            _bendV2.Set(Random.Range(-xRange, xRange), Random.Range(-yRange, yRange));
            _lastBendV2 = _bendV2;
            CurvedWorld_Controller.get.SetBend(_bendV2);
        }

        private void ChangeBend()
        {
            _lastBendV2 = _bendV2;
            _bendV2.Set(Random.Range(-xRange, xRange), Random.Range(-yRange, yRange));
            _changeTS = Time.time;
        }

        void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    _changeTS = Time.time;
                    break;

                case GameManager.GameStatusEnum.Gaming:
                    _changeTS = Time.time;
                    break;

                case GameManager.GameStatusEnum.Ending:
                    ChangeImmediately();
                    break;

            }
        }

        void Start()
        {
            Instance = this;
            GameManager.GameStatusChange += GameStatusChangeHandler;
        }

        void Update()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                var t = Time.time - _changeTS;
                if (t < changeInterval)
                {
                    var lerp = Vector2.Lerp(_lastBendV2, _bendV2, t / changeInterval);
                    CurvedWorld_Controller.get.SetBend(lerp);
                }
                else
                {
                    // Between changeInterval and changeInterval + stayDuration no bend is set, so
                    // the last lerped value stays. With the defaults of 10 and 10, t = 5 gives the
                    // halfway bend, and a new target is drawn once t passes 20.
                    if (t > changeInterval + stayDuration)
                    {
                        ChangeBend();
                    }
                }
            }
        }
    }
}
