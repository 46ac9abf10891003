using UnityEngine;

namespace ZennoTia
{
    /// <summary>
    /// Add this component to an empty to control the music during a cutscene.
    /// </summary>

    [AddComponentMenu("ZennoTia/UI/Cutscene Music Controller")]
    public class CutsceneMusicController : CutsceneItemController
    {
        /// <summary>
        /// Must carry an AudioSource component, fetched once in Start.
        /// </summary>
        [Tooltip("Text object to change")]
        public GameObject audioSource;

        public CutsceneMusic[] CutsceneMusics;

        private AudioSource AudioSource;
        
        private float currentVolume;

        // Start is called before the first frame update
        public virtual void Start()
        {
            // CutsceneMusics needs at least one entry, because index 0 is read below.
            AudioSource = audioSource.GetComponent<AudioSource>();

            // Set the Volume to 0
            currentVolume = 0.0f;
            AudioSource.volume = currentVolume;

            // load the first clip and play it
            AudioSource.clip = CutsceneMusics[currentIndex].AudioClip;
            // Playback begins at once at zero volume; the base delay postpones only the fade-in,
            // not the clip.
            AudioSource.Play();

            // Calculate the playback duration
            CalculatePlaybackDuration();
        }

        // Update is called once per frame
        public override void Update()
        {
            // Base Update Logic
            base.Update();

            // If the music needs to fade out...
            if (isFadingOut)
            {
                // Fade the Music Out.
                FadeOut();
            }
            // else if the music needs to fade in and swap to the next...
            else if (isSwapping)
            {
                // Swap the clip
                Swap();
            }
            // Else if the music needs to fade in...
            else if (isFadingIn)
            {
                // Fade the Music In.
                FadeIn();
            }
            // Else the current carousel item is still playing, once the first one has faded in
            else if (currentIndex > 0)
            {
                // Update the timer.
                timer += Time.deltaTime;
            }

            // If timer is at playback time...
            if (currentIndex + 1 > CutsceneMusics.Length)
            {
                // Once currentIndex reaches the array length, no further fade-out starts, so the
                // last clip keeps playing at its current volume.
                return;
            }
            else if (timer > CutsceneMusics[Mathf.Max(currentIndex - 1, 0)].Duration)
            {
                // FadeOut takes priority next frame; each clip then runs fade out, a one-frame
                // swap, fade in, then play.
                isFadingOut = true;
                timer = 0.0f;
            }
        }

        /// <summary>
        /// Raises volume by deltaTime / fadeInTime per frame, so with fadeInTime 2 it gains 0.5 per
        /// second and reaches 1 in about 2 s. Completing the first fade-in moves currentIndex to 1,
        /// which stops the base class re-arming it.
        /// </summary>
        protected virtual void FadeIn()
        {
            // If the time is less than the fade in time...
            if (fadeTimeElapsed < fadeInTime)
            {
                // If the current volume is less than 1 (max)
                if (currentVolume < 1.0f)
                {
                    // increase the current volume based on the fade delta time
                    currentVolume += Time.deltaTime / fadeInTime;
                }

                // Set the source to the new volume
                AudioSource.volume = currentVolume;

                // update the fade time elapsed
                fadeTimeElapsed += Time.deltaTime;
            }
            else
            {
                // If we are at the start of the first carousel...
                if (currentIndex == 0)
                {
                    // Fade only happens after the first contact
                    currentIndex = 1;
                }

                // We are done fading in...
                isFadingIn = false;

                // Reset the fade time
                fadeTimeElapsed = 0.0f;
            }
        }

        /// <summary>
        /// Changes the clip and restarts playback while the volume is faded down. It then
        /// increments currentIndex, keeping it one past the playing entry.
        /// </summary>
        protected virtual void Swap()
        {
            // Load the next carousel element
            AudioSource.clip = CutsceneMusics[currentIndex].AudioClip;
            AudioSource.Play();

            // Swap to the next Carousel
            currentIndex++;

            // We are done swapping
            isSwapping = false;

            // Make sure to set the fade flag
            isFadingIn = true;
        }

        /// <summary>
        /// Lowers volume at 1/fadeOutTime per second; on completion it arms the swap for the
        /// following frame.
        /// </summary>
        protected virtual void FadeOut()
        {
            // If the fade time is less than the Fade Out Time...
            if (fadeTimeElapsed < fadeOutTime)
            {
                // If the current volume is greater than 0 (min)
                if (currentVolume > 0.0f)
                {
                    // decrease the current volume based on the fade delta time
                    currentVolume -= Time.deltaTime / fadeOutTime;
                }

                // Set the source to the new volume
                AudioSource.volume = currentVolume;

                // update the fade time
                fadeTimeElapsed += Time.deltaTime;
            }
            else
            {
                // We are done fading out...
                isFadingOut = false;

                // Make sure the swap flag is set.
                isSwapping = true;

                // Reset the fade time
                fadeTimeElapsed = 0.0f;
            }
        }

        /// <summary>
        /// Total = delay + one fade-in per clip + one fade-out per clip but the last, which keeps
        /// playing + every Duration. Example: delay 1, fades 2 and 2, two clips of 20 s gives
        /// 1 + 4 + 2 + 40 = 47 s.
        /// </summary>
        public virtual void CalculatePlaybackDuration()
        {
            PlaybackDuration = SceneStartDelayTime + (fadeInTime * CutsceneMusics.Length) + (fadeOutTime * (CutsceneMusics.Length - 1));
            foreach (CutsceneMusic cutsceneMusic in CutsceneMusics)
            {
                PlaybackDuration += cutsceneMusic.Duration;
            }
        }
    }
}
