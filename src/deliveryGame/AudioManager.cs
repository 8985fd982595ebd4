/*
 * Plays named sounds for the delivery game. The single AudioManager gives each configured Sound
 * its own AudioSource in Awake, and Play, Pause, IsPlaying and GetSoundLength look sounds up by
 * name. While Delivery reports the game done, Play skips names in a block list and IsPlaying
 * reports only the background music and victory sounds. PlayCongratSound picks a random cheer and
 * remembers it so its length can be read afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace deliveryGame
{
    [Serializable]
    public class Sound
    {
        /// <summary>
        /// Filled in Awake and null until then; Play and the other lookups do nothing on a null
        /// source.
        /// </summary>
        [HideInInspector] public AudioSource audioSource;
        public bool loop;
        public string name;
        public AudioClip audioClip;
    }

    public class AudioManager : MonoBehaviour
    {
        [SerializeField] public List<Sound> sounds;
        /// <summary>
        /// Names must match Sound.name entries; a name with no Sound plays nothing.
        /// </summary>
        private List<string> congrats = new()
        {
            "congratulations",
            "cool",
            "excellent",
            "goodjob",
            "hurray",
            "super_duper",
            "thats_the_best",
            "you_did_it",
            "you_havent_missed",
        };

        /// <summary>
        /// Empty, so no sound is blocked after the game is done.
        /// </summary>
        private List<string> cantPlayWhenGameDoneSounds = new()
        {
        };

        private string m_congratsSound;

        public static AudioManager Instance { get; private set; }

        private void Start()
        {
            // Start runs after Awake, so the AudioSources exist by now.
            Play("backgroundmusic");
        }

        private void Awake()
        {

            // A duplicate destroys only this component, not its object, and adds no AudioSources.
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }
            else
            {
                Instance = this;
            }

            foreach (var sound in sounds)
            {
                sound.audioSource = gameObject.AddComponent<AudioSource>();
                sound.audioSource.clip = sound.audioClip;
                sound.audioSource.loop = sound.loop;
            }
        }

        private void OnDestroy()
        {
            // Only the instance itself clears the static reference; a destroyed duplicate leaves
            // the working instance alone.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void PlayCongratSound()
        {
            // Integer Random.Range excludes the upper bound, so with nine names the index is 0 to
            // 8.
            var index = UnityEngine.Random.Range(0, congrats.Count);
            m_congratsSound = congrats[index];
            Play(m_congratsSound);
        }

        /// <summary>
        /// Valid only after PlayCongratSound; it returns 0 when the stored name has no matching
        /// sound.
        /// </summary>
        public float GetCongratsSoundLength()
        {
            return GetSoundLength(m_congratsSound);
        }

        public void Play(string soundName)
        {
            if (Delivery.Instance.m_bIsGameDone)
            {
                if (CantPlaySoundWhenGameDone(soundName))
                {
                    return;
                }
            }
            var sound = GetSoundByName(soundName);
            if (sound == null || sound.audioSource == null)
            {
                return;
            }
            sound.audioSource.Play();
        }

        public Sound GetSoundByName(string soundName)
        {
            // Name comparison is exact and case-sensitive; with duplicate names the first Sound
            // wins.
            return sounds.Find((sound) => sound.name == soundName);
        }

        private bool CantPlaySoundWhenGameDone(string soundName)
        {
            foreach (var sound in cantPlayWhenGameDoneSounds)
            {
                if (sound == soundName)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsPlaying(string soundName)
        {
            var sound = GetSoundByName(soundName);
            if (sound == null || sound.audioSource == null)
            {
                Debug.Log("Can't find sound: " + soundName);
                return false;
            }
            if (Delivery.Instance.m_bIsGameDone)
            {
                // After the game is done, every other sound reports not playing, even if its
                // source is still playing.
                if (soundName != "backgroundmusic"
                    && soundName != "victory")
                {
                    return false;
                }
            }
            return sound.audioSource.isPlaying;
        }
        public void Pause(string soundName)
        {
            var sound = GetSoundByName(soundName);
            if (sound == null || sound.audioSource == null)
            {
                Debug.Log("Can't find sound: " + soundName);
                return;
            }
            sound.audioSource.Pause();
        }

        public float GetSoundLength(string soundName)
        {
            var sound = GetSoundByName(soundName);

            if (sound == null || sound.audioSource == null)
            {
                Debug.Log("Can't find sound: " + soundName);
                return 0;
            }

            // Reads the AudioSource's clip, which Awake copied from audioClip.
            return sound.audioSource.clip.length;
        }
    }
}
