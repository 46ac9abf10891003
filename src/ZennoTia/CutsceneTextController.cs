using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZennoTia
{
    /// <summary>
    /// Add this component to an empty to control a carousel of text during a cutscene.
    /// </summary>

    [AddComponentMenu("ZennoTia/UI/Cutscene Text Controller")]
    public class CutsceneTextController : CutsceneItemController
    {
        /// <summary>
        /// Must carry a TextMeshProUGUI, fetched once in Start.
        /// </summary>
        [Tooltip("Text object to change")]
        public GameObject textMeshContainer;

        /// <summary>
        /// Shown in array order; after the first fade-in, currentIndex stays one past the message
        /// on screen.
        /// </summary>
        public CutsceneMessage[] CutsceneMessages;

        private TextMeshProUGUI TextMeshProUGUI;

        // Start is called before the first frame update
        public virtual void Start()
        {
            // CutsceneMessages needs at least one entry; message 0 is shown directly below,
            // matching currentIndex 0.
            TextMeshProUGUI = textMeshContainer.GetComponent<TextMeshProUGUI>();

            // Set the Alpha to 0
            currentAlpha = 0.0f;
            // The white tint starts invisible and only alpha changes during fades. Each fade frame
            // moves alpha by deltaTime / fadeTime; with fadeInTime 2 at 60 fps that is about
            // 0.0083 per frame, roughly 120 frames to reach 1.
            TextMeshProUGUI.color = new Color(1, 1, 1, currentAlpha);

            // load the first text into the display
            TextMeshProUGUI.text = CutsceneMessages[0].Message;

            // Calculate the playback duration
            CalculatePlaybackDuration();
        }

        // Update is called once per frame
        public override void Update()
        {
            // Base Update Logic
            base.Update();

            // If the Text needs to fade out...
            if (isFadingOut)
            {
                // Fade the Text Out.
                FadeOut();
            }
            // else if the text needs to fade in and swap to the next...
            else if (isSwapping)
            {
                // Swap the text
                Swap();
            }
            // Else if the text needs to fade in...
            else if (isFadingIn)
            {
                // Fade the Text In.
                FadeIn();
            }
            // Else the current carousel item is still displaying, once the first one has faded in
            else if (currentIndex > 0)
            {
                // Update the timer.
                timer += Time.deltaTime;
            }

            // If timer is at playback time...
            if (currentIndex + 1 > CutsceneMessages.Length)
            {
                // Once currentIndex reaches the array length, no further fade-out starts, so the
                // last message stays visible.
                return;
            }
            else if (timer > CutsceneMessages[Mathf.Max(currentIndex - 1, 0)].DisplayTime)
            {
                // FadeOut takes priority next frame; each message then runs fade out, a one-frame
                // swap, fade in, then display.
                isFadingOut = true;
                // The timer is frozen during fades, so this restart makes the next count cover
                // only display time.
                timer = 0.0f;
            }
        }

        // This function fades the carousel in over a period of time.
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

                // Set the text to the new alpha
                TextMeshProUGUI.color = new Color(1, 1, 1, currentAlpha);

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

        // This function swaps the carousel text with the next one and sets the fade flag.
        protected virtual void Swap()
        {
            // Load the next carousel element
            TextMeshProUGUI.text = CutsceneMessages[currentIndex].Message;

            // Swap to the next Carousel
            currentIndex++;

            // We are done swapping
            isSwapping = false;

            // Make sure to set the fade flag
            isFadingIn = true;
        }

        // This function fades the carousel out over a period of time.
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

                // Set the text to the new alpha
                TextMeshProUGUI.color = new Color(1, 1, 1, currentAlpha);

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
        /// Total = delay + fadeInTime per message + fadeOutTime per message but the last, which
        /// stays visible + all DisplayTimes. Example: delay 1, fades 2 and 2, four messages of 3 s
        /// gives 1 + 8 + 6 + 12 = 27 s.
        /// </summary>
        public virtual void CalculatePlaybackDuration()
        {
            PlaybackDuration = SceneStartDelayTime + (fadeInTime * CutsceneMessages.Length) + (fadeOutTime * (CutsceneMessages.Length - 1));
            foreach (CutsceneMessage cutsceneMessage in CutsceneMessages)
            {
                PlaybackDuration += cutsceneMessage.DisplayTime;
            }
        }
    }
}
