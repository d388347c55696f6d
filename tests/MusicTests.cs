/*
 * Checks the game's music in two places: the tracks drawn during rounds, and the gallery widget
 * where tracks are played, stopped and switched on or off. Each test opens the menu through
 * T2.Menu and unlocks a piece. It then reads AudioManager's track array and the gallery's content,
 * whose children are the track groups in order. Track finds the button of one track; a turned
 * button marks the track that is playing.
 */
using System.Collections.Generic;
using Fly;
using UnityEngine;
using UnityEngine.UI;
using Weltavex;
using Xunit;
using MusicEnum = Weltavex.AudioManager.MusicEnum;

namespace Tests
{
    public class MusicTests
    {
        private static Transform Track(int group, int track)
        {
            // Transform.Find returns null for a missing path, so a wrong group or track number
            // fails at the next member access.
            return MusicWidget.Instance.content.GetChild(group).Find("CG/Toggle" + track + "/MusicBG");
        }

        [Fact]
        public void RoundDrawsEnabledTracksOfUnlockedGroupsShowsTheBannerAndMovesOn()
        {
            Host host = T2.Menu(1200, false);
            PiecesManager.UnlockPiece("1201");
            AudioManager.GetMusic(MusicEnum.voices).SetEnable(false);
            foreach (AudioManager.Music m in AudioManager.Instance.musicArr)
            {
                // Two-second tracks make twenty seconds of play hold at least ten track changes,
                // each reported through MusicChange.
                m.data.length = 2;
            }
            List<MusicEnum> drawn = new List<MusicEnum>();
            AudioManager.MusicChange += drawn.Add;
            World.Run(host, "click Start", "wait 1");
            CanvasGroup banner = GameWidget.Instance.songCG;
            Assert.Equal("Void", banner.GetComponentInChildren<Text>().text);
            Assert.True(banner.alpha > 0.3f);
            World.Run(host, "wait 20");
            Assert.True(drawn.Count >= 10);
            // With the voices track disabled, every draw is expected to be void1.
            Assert.All(drawn, e => Assert.Equal(MusicEnum.void1, e));
            // The current track started within its two-second length plus a small margin.
            Assert.True(AudioManager.MusicStartTime > Time.time - 2.1f);
            Assert.True(AudioManager.Instance.gameMusicAS.isPlaying);
            Assert.Equal(AudioManager.GetMusic(MusicEnum.void1).clip, AudioManager.Instance.gameMusicAS.clip);
            // A round that ends within its track: back at idle the track does not come again.
            AudioManager.GetMusic(MusicEnum.void1).data.length = 30;
            // The second crash is followed by forty seconds, longer than the thirty-second track,
            // so a track that carried on past the round would still be playing here.
            World.Run(host, "crash", "wait 10", "click Start", "wait 1", "crash", "wait 40");
            Assert.Equal(GameManager.GameStatusEnum.Idle, GameManager.CurrStatus);
            Assert.False(AudioManager.Instance.gameMusicAS.isPlaying);
        }

        [Fact]
        public void GalleryPlaysStopsAndTogglesTracksWithRainOnTheExtraGroup()
        {
            Host host = T2.Menu(1200, false);
            PiecesManager.UnlockPiece("1216");
            World.Run(host, "click Music", "wait 1");
            // Group 3 holds the extra group. Its rain effect runs while the gallery is open and
            // stops when the gallery closes.
            ParticleSystem rain = MusicWidget.Instance.content.GetChild(3).GetComponentInChildren<ParticleSystem>();
            Assert.True(rain.isPlaying);
            AudioSource game = AudioManager.Instance.gameMusicAS;
            World.Run(host, "click MusicItem(Clone)#1/CG/Toggle1/MusicBG", "wait 1.5");
            Assert.Equal(AudioManager.GetMusic(MusicEnum.void1).clip, game.clip);
            Assert.Equal(1f, game.volume, 2);
            // A nonzero turn marks the playing track's button. Switching to another track resets
            // the old button's turn and shows its normal icon fully opaque.
            Assert.NotEqual(0f, Track(0, 1).localEulerAngles.z);
            // Another track's button stops the playing track and starts its own.
            World.Run(host, "click MusicItem(Clone)#2/CG/Toggle2/MusicBG", "wait 1.5");
            Assert.Equal(0f, Track(0, 1).localEulerAngles.z);
            Assert.Equal(1f, Track(0, 1).Find("NormalIcon").GetComponent<Image>().color.a, 2);
            Assert.Equal(AudioManager.GetMusic(MusicEnum.time).clip, game.clip);
            Assert.Equal(1f, game.volume, 2);
            Assert.NotEqual(0f, Track(1, 2).localEulerAngles.z);

            // Each click flips one track. After all eight clicks only memories is expected to stay
            // enabled, because the last enabled track cannot be switched off.
            World.Run(host, "click Void", "click Voices", "click Tunnel", "click Time", "click Deep Sea", "click Sea Sand",
                "click Rain", "click Memories");
            foreach (AudioManager.Music m in AudioManager.Instance.musicArr)
            {
                Assert.Equal(m.musicEnum == MusicEnum.memories, m.enable);
            }
            Assert.True(Track(3, 2).parent.Find("Border/Checkmark").gameObject.activeSelf);
            Assert.False(Track(3, 1).parent.Find("Border/Checkmark").gameObject.activeSelf);
            Assert.Contains("https://audio.example/sets/soundtrack", host.Execute("click Album"));
            World.Run(host, "click MusicWidget/Close", "wait 1.5");
            Assert.False(rain.isPlaying);
            Assert.Equal(0f, game.volume, 2);
            Assert.Equal(UIManager.WidgetEnum.main, UIManager.CurrWidget);
            // Opening and closing the widget each play the widget sound once.
            Assert.Equal(new[] { "Widget", "Widget" }, AudioController.Played.ToArray());
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void GalleryDimsLockedGroupsHidesTheExtraOneAndKeepsTheLastUnlockedTrackOn()
        {
            Host host = T2.Menu(1200, false);
            PiecesManager.UnlockPiece("1201");
            Assert.DoesNotContain("error", host.Execute("click Music"));
            World.Run(host, "wait 1", "click Void", "click Voices");
            Transform content = MusicWidget.Instance.content;
            // Without the extra piece, group 3 is hidden. The locked second group is dimmed to
            // half alpha, made non-interactable and labelled Locked.
            Assert.False(content.GetChild(3).gameObject.activeSelf);
            CanvasGroup tunnel = content.GetChild(1).GetComponentInChildren<CanvasGroup>();
            Assert.False(tunnel.interactable);
            Assert.Equal(0.5f, tunnel.alpha);
            // Void can be switched off, but voices, then the only enabled track, stays on.
            Assert.False(AudioManager.GetMusic(MusicEnum.void1).enable);
            Assert.True(AudioManager.GetMusic(MusicEnum.voices).enable);
            Assert.Equal("Void", content.GetChild(0).Find("Text").GetComponent<Text>().text);
            Assert.Equal("Locked", content.GetChild(1).Find("Text").GetComponent<Text>().text);
        }
    }
}
