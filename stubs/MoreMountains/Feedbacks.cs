// Replacement for the MMFeedbacks asset: an MMFeedbacks component plays and stops the MMFeedback
// components on its object. Written from the game's callers.
using System;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMFeedbacks : MonoBehaviour
    {
        public bool IsPlaying { get; private set; }
        public int PlayCount { get; private set; }
        bool _initialized;

        public virtual void PlayFeedbacks() => PlayFeedbacks(transform.position);

        public virtual void PlayFeedbacks(Vector3 position)
        {
            var feedbacks = GetComponents<MMFeedback>();
            if (!_initialized)
            {
                _initialized = true;
                foreach (var feedback in feedbacks) feedback.Initialization(gameObject);
            }
            IsPlaying = true;
            PlayCount++;
            foreach (var feedback in feedbacks)
                if (feedback.enabled) feedback.Play(position);
        }

        /// <summary>
        /// Only IsPlaying is cleared here, and the feedbacks on the object are not told to stop,
        /// unlike the library, whose StopFeedbacks stops each feedback.
        /// </summary>
        public virtual void StopFeedbacks() => IsPlaying = false;
    }

    public abstract class MMFeedback : MonoBehaviour
    {
        internal void Initialization(GameObject owner) => CustomInitialization(owner);
        internal void Play(Vector3 position) => CustomPlayFeedback(position);
        protected virtual void CustomInitialization(GameObject owner) { }
        protected abstract void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class FeedbackHelpAttribute : Attribute { public FeedbackHelpAttribute(string helpText) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class FeedbackPathAttribute : Attribute { public FeedbackPathAttribute(string path) { } }
}
