/*
 * Plays the click clip through an AudioSource added on Awake. When no clip is set in the
 * inspector, Sounds/Click is loaded from Resources.
 */
using UnityEngine;
using Utils;

namespace Sound
{
    public class SoundSystem : PersistentSingleton<SoundSystem>
    {
        public AudioClip ClickSound;

        private AudioSource _source;

        public override void Awake()
        {
            base.Awake();
            _source = gameObject.AddComponent<AudioSource>();
            if (ClickSound == null)
            {
                ClickSound = Resources.Load<AudioClip>("Sounds/Click");
            }
        }

        public void PlayClickSound()
        {
            _source.PlayOneShot(ClickSound);
        }
    }
}
