using UnityEngine;

namespace ZennoTia
{
    /// <summary>
    /// Shared timing state. Subclasses check isFadingOut, isSwapping, then isFadingIn in that
    /// order, running one phase per frame.
    /// </summary>
    public class CutsceneItemController : MonoBehaviour
    {
        [Tooltip("Amount of time to wait before displaying any image")]
        public float SceneStartDelayTime = 1.0f;

        [Tooltip("Amount of time to fade in to each image")]
        public float fadeInTime = 2.0f;

        [Tooltip("Amount of time to fade out from each image")]
        public float fadeOutTime = 2.0f;

        protected float fadeTimeElapsed;

        /// <summary>
        /// After the first fade-in, this stays one past the item on screen.
        /// </summary>
        protected int currentIndex;

        protected float currentAlpha;

        // If we want to start fading the carousel item out...
        protected bool isFadingOut;

        // If we want to start swapping images...
        protected bool isSwapping;

        // If we want to start fading the image back in...
        protected bool isFadingIn;

        protected float timer;

        // Scene Transition Time Monitoring
        protected float sceneStartTimeElapsed;

        [HideInInspector]
        public float PlaybackDuration;

        // This function is called every frame.
        public virtual void Update()
        {
            // base Scene Start Transition Logic

            // Update time elapsed
            sceneStartTimeElapsed += Time.deltaTime;

            // If we are still waiting for the transition...
            if (sceneStartTimeElapsed < SceneStartDelayTime)
            {
                // Leaves only this method; subclass code after base.Update() still runs during the
                // delay.
                return;
            }

            // If we are waiting at the start...
            if (currentIndex == 0)
            {
                // Fade in at first contact
                isFadingIn = true;
            }
        }
    }
}
