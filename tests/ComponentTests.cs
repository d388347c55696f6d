/*
 * Drives whole scenes in xUnit facts: World.Start loads a scene, World.Run plays scripted steps
 * such as waits, clicks, slides and swipes, and EngineHost.Step advances one frame. Each fact
 * starts its own host and then reads state straight off scene objects and static managers, such as
 * track volumes, positions, text colour, slider handles and a log of gesture callbacks. Finger and
 * Swipe feed raw touches frame by frame for the gesture fact.
 */
using System.Collections.Generic;
using System.Linq;
using Fly;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Weltavex;
using Xunit;

namespace Tests
{
    public class ComponentTests
    {
        [Fact]
        public void LayeredTracksPlayAShareThenPauseFadeAndStop()
        {
            Host host = World.Start("Fly");
            World.Run(host, "wait 0.1");
            SimpleTrackManager.TrackArr = new[] { Kit.Clip("Old", 9) };
            // The one-clip array is replaced before any frame runs; the assert below needs only
            // the five new clips to end up as child sources, in array order.
            SimpleTrackManager.TrackArr = new[] { Kit.Clip("A", 9), Kit.Clip("B", 9), Kit.Clip("C", 9), Kit.Clip("D", 9), Kit.Clip("E", 9) };
            World.Run(host, "wait 0.1");
            AudioSource[] s = GameObject.Find("SimpleTrackManager").GetComponentsInChildren<AudioSource>();
            Assert.Equal("ABCDE", string.Concat(s.Select(a => a.name)));
            // Default track 1 and half of the other four.
            SimpleTrackManager.Play(0.5f);
            // 0.5 of the four other tracks brings in two of them, B and C here, beside the default
            // A.
            Assert.Equal(new[] { 1f, 1, 1, 0, 0 }, s.Select(a => a.volume));
            Assert.All(s, a => Assert.True(a.isPlaying && a.loop));
            SimpleTrackManager.Pause(true);
            Assert.All(s, a => Assert.False(a.isPlaying));
            SimpleTrackManager.Pause(false);
            SimpleTrackManager.Fade(0.25f, 1);
            World.Run(host, "wait 1.1");
            // After Fade(0.25f, 1) and 1.1 s, every source, including the silent D and E, must be
            // playing at exactly 0.25.
            Assert.All(s, a => Assert.True(a.isPlaying && a.volume == 0.25f));
            SimpleTrackManager.Stop();
            Assert.All(s, a => Assert.False(a.isPlaying || a.volume > 0));
        }

        [Fact]
        public void SmallComponentsFollowPressDragCountSwayAndDrain()
        {
            Host host = World.Start("Fly");
            Button color = GameObject.Find("Color").GetComponent<Button>();
            KUGUIButton press = color.gameObject.AddComponent<KUGUIButton>();
            bool pressed = false;
            // The listener samples pressing during the click, so the assert below needs
            // KUGUIButton to be pressing while onClick runs and released afterwards.
            color.onClick.AddListener(() => pressed = press.pressing);
            World.Run(host, "wait 3", "click Color");
            Transform plane = PlaneController.Instance.transform, wall = GameObject.Find("Wall").transform, cam = Camera.main.transform;
            Transform particles = GameObject.Find("Particles").transform, text = GameObject.Find("IntroText").transform.GetChild(0);
            Assert.True(pressed && !press.pressing);
            Assert.Equal(new Vector3(0, 0, plane.position.z), wall.position);
            Assert.Equal(0, particles.position.z);
            Assert.Contains("30.0 FPS", GUI.Drawn);
            // The counter drew 30 FPS before this line; after setting 60 and a second's wait it
            // must draw 60.
            Application.targetFrameRate = 60;
            World.Run(host, "wait 1", "click Start");
            Assert.Contains("60.0 FPS", GUI.Drawn);
            // Steps frame by frame until the text is at most 19 units beyond the point 4 ahead of
            // the camera.
            while (text.position.z - cam.position.z - 4 > 19)
            {
                EngineHost.Step();
            }
            Assert.Equal(plane.position.z, particles.position.z);
            // Fades in as the camera nears, then is held before it and drains away letter by letter.
            float near = text.position.z - cam.position.z - 4;
            Color face = text.GetComponent<MeshRenderer>().material.GetColor("_FaceColor");
            // Alpha drops by 0.05 per unit of that gap: a gap of 19 gives 0.05, a gap of 0 gives
            // 1.
            Assert.Equal(1 - near * 0.05f, face.a, 3);
            World.Run(host, "wait 2.5");
            Assert.Equal(3.9f, text.position.z - cam.position.z, 3);
            Assert.Equal("", text.GetComponent<TextMeshPro>().text);

            GameObject ghost = Object.Instantiate(GameObject.Find("Tunnel").GetComponent<TunnelBackground>().ghostPlanePrefab);
            GhostPlaneMove move = ghost.GetComponent<GhostPlaneMove>();
            ghost.transform.localPosition = new Vector3(1, 2, 0);
            move.Init();
            move.waveTime = 4;
            move.moveSpeed = new Vector3(0.5f, 0, 10);
            move.rotSpeed = new Vector3(0, 0, 30);
            World.Run(host, "wait 1");
            // Over 1 s the ghost moves by moveSpeed, from (1, 2, 0) to near (1.5, 2, 10), and
            // turns 30 degrees about z.
            Assert.True(Vector3.Distance(new Vector3(1.5f, 2, 10), ghost.transform.localPosition) < 0.25f);
            Assert.Equal(30, ghost.transform.localEulerAngles.z, 0);

            World.Run(host, "crash", "wait 6", "click Setting", "click ColorSetting", "slide Saturation min 0.3");
            MinMaxSlider slider = GameObject.Find("Saturation").GetComponent<MinMaxSlider>();
            Assert.Equal(-80, slider.minHandle.transform.localPosition.x, 3);
            // Max below min + 0.1 pushes min down; the fill spans the handles and its child stays put.
            World.Run(host, "slide Saturation max 0.2");
            // With 0.1 of value per 40 units (min 0.3 sat at -80), max 0.2 lands at -120 and
            // pushes min to 0.1 at -160; the fill centres at -140 with width 40, and its child's
            // 140 undoes the fill's shift.
            Assert.Equal(new[] { -160f, -120f, -140f, 40f, 140f }, new[] { slider.minHandle.transform.localPosition.x,
                slider.maxHandle.transform.localPosition.x, slider.fillTrans.localPosition.x, slider.fillTrans.sizeDelta.x,
                slider.fillTrans.GetChild(0).localPosition.x }.Select(x => Mathf.Round(x)));
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>
        /// Sets one touch at height 300 and advances a single frame.
        /// </summary>
        private static void Finger(int id, float x, TouchPhase phase)
        {
            Touch t = new Touch();
            t.fingerId = id;
            t.position = new Vector2(x, 300);
            t.phase = phase;
            Input.SetTouches(t);
            EngineHost.Step();
        }

        private static void Swipe(int id)
        {
            Finger(id, 300, TouchPhase.Began);
            Finger(id, 450, TouchPhase.Moved);
            Finger(id, 600, TouchPhase.Ended);
        }

        [Fact]
        public void SwipesFireOnConsecutiveRepeatsWithinTheirIntervalAndDragsEndOnce()
        {
            Host host = World.Start("Test");
            List<string> log = new List<string>();
            WSwipeRecognizer<WSwipeData>.Register(d => log.Add("2x" + d.direction4), false, false, 2, 0, 0.5f);
            WSwipeRecognizer<WSwipeData>.Register(d => log.Add("v" + d.direction4), false, true);
            WDragRecognizer<WDragData>.Register(d => log.Add(d.inputEnd ? "end" : "d"));
            World.Run(host, "swipe right", "swipe up");
            // Fingers one after another, with no frame between: 0.1 s apart, then 0.7 s.
            Swipe(0);
            Swipe(1);
            Swipe(2);
            // An idle extra finger fills the long gap before finger 3, so the screen is never left
            // without a touch.
            for (int i = 0; i < 20; i++)
            {
                Finger(9, 0, TouchPhase.Stationary);
            }
            Swipe(3);
            Input.SetTouches();
            EngineHost.Step();
            // The log must hold one 2xRIGHT from four quick right swipes, vUP only from the up
            // swipe, and a single drag end for fingers 0 to 3, because touches drop to none only
            // at the empty SetTouches call.
            Assert.Equal("end vUP end 2xRIGHT end", string.Join(" ", log.Where(e => e != "d")));
            Assert.Equal("d", log[0]);
        }
    }
}
