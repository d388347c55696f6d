/*
 * Test behaviour that logs lifecycle timestamps and collider names. In Start it runs a tween
 * sequence on the first child of cg. The child moves to local x 100 over 2 seconds and logs 0,
 * waits 3 seconds, then returns to x 0 over 1 second and logs 1. It also registers a drag
 * recognizer whose handler does nothing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Weltavex
{
    public class Test1 : MonoBehaviour
    {
        public int frame;
        public Tweener tweener;

        public CanvasGroup cg;

        /// <summary>
        /// Sorts by testI alone; testF plays no part in ordering.
        /// </summary>
        public class TestClass : IComparable<TestClass>
        {
            public int testI;
            public float testF;

            public TestClass(int testI, float testF)
            {
                this.testI = testI;
                this.testF = testF;
            }
            public int CompareTo(TestClass other)
            {
                // Negative when this testI is smaller: 3 against 5 returns -2, and equal values
                // return 0.
                return testI - other.testI;
            }
        }

        public static Test1 Instance;
        public static Action TestAction;

        private bool _flag;
        private List<string> _list = new List<string>();

        public void ClickStart()
        {
        }

        void Init()
        {
            Sequence seq = DOTween.Sequence();

            // The OnComplete log fires when this step ends, 2 seconds in; the second log fires at
            // 6 seconds.
            seq.Append(cg.transform.GetChild(0).GetComponent<RectTransform>().DOLocalMoveX(100, 2).OnComplete(()=>
            {
                T(0);
            }));

            seq.AppendInterval(3);

            seq.Append(cg.transform.GetChild(0).GetComponent<RectTransform>().DOLocalMoveX(0, 1).OnComplete(()=>
            {
                T(1);
            })).Play();

            // The method group binds to the WDragData overload of T, which is empty.
            WDragRecognizer<WDragData> dragRecognizer = WDragRecognizer<WDragData>.Register(T);
        }

        private void T(WDragData d)
        {

        }

        void Rotate()
        {
            
        }

        private void T(int i)
        {
            // Prints the step index with real time since startup, so the sequence timing can be
            // compared with the Awake and Start logs.
            Debug.Log(i + ";" + Time.realtimeSinceStartup);
        }

        void Awake()
        {
            Debug.Log("Awake" + Time.realtimeSinceStartup);
        }
        void OnEnable() { }
        void Start()
        {
            Debug.Log("Start" + Time.realtimeSinceStartup);
            Init();
            Rotate();
        }
        void Update() { }
        void OnDisable() { }
        void OnTriggerEnter(Collider collider)
        {
            Debug.Log(collider.gameObject.name);
        }

        void OnCollisionEnter(Collision collision)
        {

            Debug.Log(collision.gameObject.name);
        }


    }
}
