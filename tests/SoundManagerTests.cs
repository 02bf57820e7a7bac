/*
 * Checks SoundManager's mute toggles and playback in a scene with one music AudioSource and one
 * effect AudioSource on its own GameObject. The toggle test starts the scene twice on one prefs
 * file, so mute state set in the first run must be restored in the second.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class SoundManagerTests
    {
        static AudioSource _music, _sfx;

        static void Scene()
        {
            var managers = new GameObject("Managers");
            // Kept inactive until the music source, effect list and clips are set, so the
            // manager's Awake runs only once they are in place.
            managers.SetActive(false);
            _music = managers.AddComponent<AudioSource>();
            _sfx = new GameObject("Sfx").AddComponent<AudioSource>();
            managers.AddComponent<SoundManager>()
                .Set("_musicSource", _music)
                .Set("_sfxSource", new System.Collections.Generic.List<AudioSource> { _sfx })
                .Set("_sfxs", new[] { AudioClip.Create("tick", 4410, 1, 44100, false) });
            managers.SetActive(true);
        }

        [Fact]
        public void SoundTogglesAreKept()
        {
            var prefs = Kit.NewPrefsFile();
            Kit.Start(Scene, prefs);
            SoundManager.instance.ToggleMusic();
            Assert.True(_music.mute);
            Assert.False(_sfx.mute);
            StandIn.Quit();

            Kit.Start(Scene, prefs);
            Assert.True(SoundManager.instance.isMusicMuted);
            Assert.False(SoundManager.instance.isSfxMuted);
            Assert.True(_music.mute);
            // Music is still muted from the first run, so muting effects as well makes isMuted
            // true.
            SoundManager.instance.ToggleSfx();
            Assert.True(SoundManager.instance.isMuted);
        }

        [Fact]
        public void AnEffectLoopsWhenAskedAndANewTrackIsNotReplacedByTheLastOnesLoop()
        {
            Kit.Start(Scene);
            SoundManager.instance.PlaySfx("tick", true, 1f, true);
            Assert.True(_sfx.loop);

            var track = AudioClip.Create("track", 88200, 1, 44100, false);
            // Intro and loop last 1 second each and track lasts 2, so at 1.5 seconds the intro
            // would have ended and handed over to its loop; track must still be the playing clip.
            SoundManager.instance.PlayMusic(AudioClip.Create("intro", 44100, 1, 44100, false), AudioClip.Create("loop", 44100, 1, 44100, false));
            SoundManager.instance.PlayMusic(track, null);
            StandIn.Run(1.5f);
            Assert.Same(track, _music.clip);
        }
    }
}
