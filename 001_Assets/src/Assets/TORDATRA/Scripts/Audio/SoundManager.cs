/*
 * Plays music and sound effects through inspector-assigned AudioSources and keeps which channels
 * are enabled as a bit flag saved in PlayerPrefs. OnAwake captures base volumes, restores the
 * flag, applies it as mute, and maps SFX clips by asset name. Music can be an intro followed by a
 * looping clip, switched by a coroutine that PlayMusic and StopMusic cancel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    public sealed class SoundManager : SingletonMB<SoundManager> {
        /// <summary>
        /// Bit flags: SFX and Music are separate bits and Both is their union, so XOR toggles one
        /// channel and &amp; tests it.
        /// </summary>
        public enum Sounds {
            None = 0,
            SFX = 1,
            Music = 2,
            Both = 3
        }
        
        private const string ENABLED_SOUNDS_KEY = "muted";
        
        [SerializeField] private List<AudioSource> _sfxSource;

        [SerializeField] private AudioSource _musicSource;

        [SerializeField] private AudioClip[] _sfxs;
        
        [SerializeField][Tooltip("When a non-overriding SFX plays, the minimum time since the last play time to be able to play.")]
        private float _bufferTime = 0.05f;
        
        private float _baseSfxVolume;
        /// <summary>
        /// Example: base music 0.8 gives 0.4 after HalfMusicVolume(true) and after
        /// SetGlobalVolume(0.5), never 0.2, since each call starts from this value.
        /// </summary>
        private float _baseMusicVolume;

        private float _lastPlayTime;

        private AudioClip _currentMusic;
        
        private Sounds _enabledSounds = Sounds.Both;

        private Dictionary<string, AudioClip> _clips;

        public bool isMusicMuted => (_enabledSounds == Sounds.None || _enabledSounds == Sounds.SFX);
        public bool isSfxMuted => (_enabledSounds == Sounds.None || _enabledSounds == Sounds.Music);
        public bool isMuted => _enabledSounds == Sounds.None;
        
        protected override void OnAwake() {
            // With no SFX source, setup ends here, leaving volumes, saved flags and the clip map
            // unset.
            if (_sfxSource.Count == 0) {
                Debug.LogError("No sfx channel !");
                return;
            }

            _baseSfxVolume = _sfxSource[0].volume;
            _baseMusicVolume = _musicSource.volume;

            _enabledSounds = (Sounds)PlayerPrefs.GetInt(ENABLED_SOUNDS_KEY, (int)Sounds.Both);
            UpdateMuteSettings();
            
            _clips = new Dictionary<string, AudioClip>();
            
            for (int i = 0; i < _sfxs.Length; i++) {
                // Add throws if two clips share an asset name.
                _clips.Add(_sfxs[i].name, _sfxs[i]);
            }
        }

        public void HalfMusicVolume(bool half){
            if (half)
            {
                _musicSource.volume = _baseMusicVolume * 0.5f;
            }
            else
            {
                _musicSource.volume = _baseMusicVolume;
            }
        }

        public void ToggleMusic() {
            // Example: Both (3) ^ Music (2) = SFX (1), turning music off while SFX stays on.
            _enabledSounds ^= Sounds.Music;
            SaveSoundSettings();
        }

        public void ToggleSfx() {
            _enabledSounds ^= Sounds.SFX;
            SaveSoundSettings();
        }

        public void ToggleSound() {
            // Only Both goes to None; None or a single channel goes to Both.
            _enabledSounds = (_enabledSounds == Sounds.Both ? Sounds.None : Sounds.Both);
            SaveSoundSettings();
        }

        public void SetGlobalVolume(float volume)
        {
            _musicSource.volume = _baseMusicVolume * volume;
            foreach (AudioSource sfxSource in _sfxSource) sfxSource.volume = _baseSfxVolume * volume;
        }
        
        public void PlayMusic(AudioClip intro, AudioClip loop) {
            // Cancels a pending intro-to-loop switch so it can't replace the new music.
            StopAllCoroutines();
            StartCoroutine(PlayMusicCoroutine(intro, loop));
        }

        public void StopMusic(AudioClip stopSound = null) {
            //This object is don't destroy on load, so we need to stop all tweens or we might cause weird issue due to using static objects
            StopAllCoroutines();
            
            _musicSource.Stop();
            _currentMusic = null;

            if (stopSound != null) {
                // Uses the first idle SFX source; if all are busy, source 0 is taken over.
                foreach (AudioSource sfxSource in _sfxSource) {
                    if (sfxSource.isPlaying) {
                        continue;
                    }

                    sfxSource.clip = stopSound;
                    sfxSource.Play();
                    return;
                }

                _sfxSource[0].clip = stopSound;
                _sfxSource[0].Play();
            }
        }

        public IEnumerator PlayMusicCoroutine(AudioClip intro, AudioClip loop) {
            // Without a loop clip the intro itself loops; with one, the intro plays once.
            _musicSource.loop = loop == null;

            _musicSource.clip = intro;
            _musicSource.Play();

            if (loop != null) {
                // Realtime wait so time scale doesn't stretch the intro; intro must be non-null
                // here.
                yield return new WaitForSecondsRealtime(intro.length);

                _musicSource.loop = true;
                _musicSource.clip = loop;
                _musicSource.Play();
            }
        }

        public void PlaySfx(string name, bool overridePreviousSound = true, float pitch = 1.0f, bool shouldLoop = false) {
            // An unknown name throws KeyNotFoundException.
            AudioClip clip = _clips[name];
            PlaySfx(clip, overridePreviousSound, pitch, shouldLoop, true);
        }

        public void PlaySfx(AudioClip clip, bool overridePreviousSound = true, float pitch = 1.0f, bool shouldLoop = false, bool primarySFX = true) {
            // Only non-overriding calls are throttled. Example: buffer 0.05, last play at 10.00, a
            // call at 10.03 is dropped, one at 10.06 plays.
            if (!overridePreviousSound && Time.time - _lastPlayTime < _bufferTime) {
                return;
            }

            AudioSource sfxSource = null;
            if (primarySFX) {
                sfxSource = _sfxSource[0];
            } else {
                // Secondary sounds need at least two SFX sources.
                sfxSource = _sfxSource[1];
            }

            sfxSource.pitch = pitch;
            // Every played sound resets the throttle window, including overriding ones.
            _lastPlayTime = Time.time;

            if (shouldLoop) {
                sfxSource.clip = clip;
                sfxSource.Play();
            } else {
                // One-shots layer over whatever the source is playing and leave its clip
                // unchanged.
                sfxSource.PlayOneShot(clip);
            }

            sfxSource.loop = shouldLoop;
        }
        
        public void StopSfx() {
            foreach (AudioSource sfxSource in _sfxSource) {
                sfxSource.Stop();
                sfxSource.clip = null;
            }
        }

        private void UpdateMuteSettings() {
            foreach (AudioSource sfxSource in _sfxSource) {
				sfxSource.mute = (_enabledSounds & Sounds.SFX) == 0;
            }
            
            _musicSource.mute = (_enabledSounds & Sounds.Music) == 0;
        }

        private void SaveSoundSettings() {
            UpdateMuteSettings();
            
            PlayerPrefs.SetInt(ENABLED_SOUNDS_KEY, (int)_enabledSounds);
            PlayerPrefs.Save();
        }
    }
}
