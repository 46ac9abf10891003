using UnityEngine;

namespace ZennoTia
{
    /// <summary>
    /// Add this component to an empty to control a background image during a cutscene.
    /// </summary>

    [AddComponentMenu("ZennoTia/UI/Cutscene Background Image Controller")]
    public class CutsceneBackgroundImageController : CutsceneItemController
    {
        private SpriteRenderer SpriteRenderer;

        [Tooltip("Image object to change")]
        public GameObject BackgroundImage;

        [Tooltip("Images to display")]
        public CutsceneImage[] CutsceneImages;

        private Vector3 targetScale;
        private Vector3 targetPosition;
        private float transitionTime;

        // Start is called before the first frame update
        public virtual void Start()
        {
            // BackgroundImage must carry a SpriteRenderer, and CutsceneImages needs at least one
            // entry because LoadRecord(0) runs below.
            SpriteRenderer = BackgroundImage.GetComponent<SpriteRenderer>();

            // Set the Alpha to 0
            currentAlpha = 0.0f;
            // A white tint keeps the sprite's own colours, so only alpha changes during fades.
            SpriteRenderer.color = new Color(1, 1, 1, currentAlpha);

            // load the first image into the display
            LoadRecord(currentIndex);

            // Calculate the playback duration
            CalculatePlaybackDuration();
        }

        // Update is called once per frame
        public override void Update()
        {
            // Base Update Logic
            base.Update();

            // handle scale & position transitions every frame
            BackgroundImage.transform.localScale = Vector3.Lerp(BackgroundImage.transform.localScale, targetScale, Time.deltaTime / transitionTime);
            // Lerping by deltaTime / transitionTime eases rather than moving linearly. With a 10 s
            // DisplayTime at 60 fps, each frame closes 1/600 of the remaining gap, so after 10 s
            // about 63% is covered. A zero DisplayTime gives an infinite factor, which Lerp clamps
            // to 1, snapping at once.
            BackgroundImage.transform.localPosition = Vector3.Lerp(BackgroundImage.transform.localPosition, targetPosition, Time.deltaTime / transitionTime);

            // If the image needs to fade out...
            if (isFadingOut)
            {
                // Fade the Image Out.
                FadeOut();
            }
            // else if the image needs to fade in and swap to the next...
            else if (isSwapping)
            {
                // Swap the image
                Swap();
            }
            // Else if the image needs to fade in...
            else if (isFadingIn)
            {
                // Fade the Image In.
                FadeIn();
            }
            // Else the current carousel item is still displaying, once the first one has faded in
            else if (currentIndex > 0)
            {
                // Update the timer.
                timer += Time.deltaTime;
            }

            // If timer is at playback time...
            if (currentIndex + 1 > CutsceneImages.Length)
            {
                // Once currentIndex reaches the array length, every image has been loaded and no
                // further fade-out starts, so the last image stays on screen.
                return;
            }
            else if (timer > CutsceneImages[Mathf.Max(currentIndex - 1, 0)].DisplayTime)
            {
                // FadeOut takes priority next frame; each image then runs fade out, a one-frame
                // swap, fade in, then display.
                isFadingOut = true;
                // The timer is frozen during fades, so this restart makes the next count cover
                // only display time.
                timer = 0.0f;
            }
        }

        /// <summary>
        /// Raises alpha by deltaTime / fadeInTime per frame: with fadeInTime 2 at 60 fps that is
        /// about 0.0083 per frame, reaching 1 after roughly 120 frames. The first completed fade-in
        /// moves currentIndex from 0 to 1, which stops the base class re-arming isFadingIn.
        /// </summary>
        protected virtual void FadeIn()
        {
            // If the time is less than the fade in time...
            if (fadeTimeElapsed < fadeInTime)
            {
                // If the current alpha is less than 1 (max)
                if (currentAlpha < 1.0f)
                {
                    // increase the current alpha based on the fade delta time
                    currentAlpha += Time.deltaTime / fadeInTime;
                }

                // Set the image to the new alpha
                SpriteRenderer.color = new Color(1, 1, 1, currentAlpha);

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
        /// Loads the entry at currentIndex before incrementing it, keeping currentIndex one past
        /// the image on screen. Runs in a single frame and hands over to FadeIn.
        /// </summary>
        protected virtual void Swap()
        {
            // Load the next carousel element
            LoadRecord(currentIndex);

            // Swap to the next Carousel
            currentIndex++;

            // We are done swapping
            isSwapping = false;

            // Make sure to set the fade flag
            isFadingIn = true;
        }

        /// <summary>
        /// Mirror of FadeIn; when done it arms the swap for the next frame rather than swapping at
        /// once.
        /// </summary>
        protected virtual void FadeOut()
        {
            // If the fade time is less than the Fade Out Time...
            if (fadeTimeElapsed < fadeOutTime)
            {
                // If the current alpha is greater than 0 (min)
                if (currentAlpha > 0.0f)
                {
                    // decrease the current alpha based on the fade delta time
                    currentAlpha -= Time.deltaTime / fadeOutTime;
                }

                // Set the image to the new alpha
                SpriteRenderer.color = new Color(1, 1, 1, currentAlpha);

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
        /// Snaps scale and position to the starting values; Update then eases them toward the
        /// targets over this entry's DisplayTime. index must be below CutsceneImages.Length.
        /// </summary>
        protected virtual void LoadRecord(int index)
        {
            SpriteRenderer.sprite = CutsceneImages[index].Sprite;
            BackgroundImage.transform.localScale = CutsceneImages[index].StartingScale;
            targetScale = CutsceneImages[index].TargetScale;

            BackgroundImage.transform.localPosition = CutsceneImages[index].StartingPosition;
            targetPosition = CutsceneImages[index].TargetPosition;

            transitionTime = CutsceneImages[index].DisplayTime;
        }

        /// <summary>
        /// Total = start delay + one fade-in per image + one fade-out per image but the last, which
        /// stays on screen + every DisplayTime. Example: delay 1, fades 2 and 2, three images of
        /// 5 s gives 1 + 6 + 4 + 15 = 26 s.
        /// </summary>
        public virtual void CalculatePlaybackDuration()
        {
            PlaybackDuration = SceneStartDelayTime + (fadeInTime * CutsceneImages.Length) + (fadeOutTime * (CutsceneImages.Length - 1));
            foreach (CutsceneImage cutsceneImage in CutsceneImages)
            {
                PlaybackDuration += cutsceneImage.DisplayTime;
            }
        }
    }
}
