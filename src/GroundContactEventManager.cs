using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using System.Collections;

namespace Brirario
{
    /// <summary>
    /// Ground Contact Event Manager registers all ground contact events for unity
    /// </summary>
    [AddComponentMenu("Brirario/Events/Ground Contact Event Manager")]
    public class GroundContactEventManager : MonoBehaviour, MMEventListener<GroundContactEvent>
    {
        /// <summary>
        /// set to true to enable debugging route checker
        /// </summary>
        public bool DebugMode;

        /// <summary>
        /// Taken from the same GameObject in OnEnable, so this manager must sit next to a
        /// BrirarioController.
        /// </summary>
        private BrirarioController _brirarioController;

        // the feedback to play when landing without crashing
        [Tooltip("the MMFeedbacks to play when landing safely")]
        public MMFeedbacks SafeLandFeedbacks;
        // the feedback to play when crashing
        [Tooltip("the MMFeedbacks to play when crashing")]
        public MMFeedbacks CrashFeedbacks;
        // the feedback to play when colliding with a platform
        [Tooltip("the MMFeedbacks to play touching platform but not fully landing")]
        public MMFeedbacks CollideWithPlatformFeedbacks;

        // the landing puff particle effect
        [Tooltip("Particle effect for puff of snow (too tough to manage with mmfeedbacks)")]
        public GameObject landingPuff;
        /// <summary>
        /// Taken from landingPuff in OnEnable; landingPuff must be assigned and hold a
        /// ParticleSystem, or enabling fails.
        /// </summary>
        ParticleSystem LandingPuff;


        /// <summary>
        /// Override OnEnable method to capture events based on registration
        /// </summary>
        void OnEnable()
        {
            EventRegister.MMEventStartListening<GroundContactEvent>(this);

            if (!DebugMode)
            {
                Debug.Log("Debug Mode off for Crash Event Manager");
            }

            _brirarioController = GetComponent<BrirarioController>();
            LandingPuff = landingPuff.GetComponent<ParticleSystem>();
            Debug.Log(landingPuff);
        }

        /// <summary>
        /// Override OnDisable method to contain events when done
        /// </summary>
        void OnDisable()
        {
            EventRegister.MMEventStopListening<GroundContactEvent>(this);
        }

        /// <summary>
        /// Method to access all ground contact events and forward them to respective handling function
        /// </summary>
        /// <param name="groundContactEvent"></param>
        public virtual void OnMMEvent(GroundContactEvent groundContactEvent)
        {
            StartCoroutine(HandleGroundContact(groundContactEvent));
        }

        /// <summary>
        /// Handles crash, landing and platform contact effects
        /// </summary>
        /// <param name="groundContactEvent"></param>
        /// <returns></returns>
        IEnumerator HandleGroundContact(GroundContactEvent groundContactEvent)
        {
            switch (groundContactEvent.EventType)
            {
                case GroundContactEvent.GroundContactEventTypes.Crash:
                    if (DebugMode)
                        Debug.Log("GroundContactEventManager: Crash event registered");

                    // The controller handles the crash first, and then the unfinished combo is
                    // thrown away so it is never committed.
                    _brirarioController.HandleCrash();
                    MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.EraseCurrentComboScore));

                    // Restores normal time scale when crashing, ending any slow motion that was
                    // active.
                    MMTimeScaleEvent.Trigger(MMTimeScaleMethods.Reset, 1f, 1000000f, false, 0f, true);
                    // Started by name so the feedback waits one physics step for the controller to
                    // reset its velocity.
                    StartCoroutine("PlayCrashFeedbacks");

                    break;
                case GroundContactEvent.GroundContactEventTypes.Land:
                    if (DebugMode)
                        Debug.Log("GroundContactEventManager: Landed event registered");

                    LandingPuff.Play();


                    SafeLandFeedbacks.PlayFeedbacks();

                    // Landing commits the combo before the air tricks are reset on the controller.
                    MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.WriteScore));

                    _brirarioController.ResetAirTricks();
                    break;
                case GroundContactEvent.GroundContactEventTypes.CollideWithPlatform:
                    if (DebugMode)
                        Debug.Log("GroundContactEventManager: Collide with Platform event registered");

                    // Touching a platform only plays feedback; the combo is neither committed nor
                    // erased.
                    CollideWithPlatformFeedbacks.PlayFeedbacks();

                    break;
                default:
                    if (DebugMode)
                        Debug.Log("GroundContactEventManager: We don't know how to handle this event");
                    break;
            }

            yield return null;
        }

        /// <summary>
        /// adds a waitforfixedupdate to allow time for brirario to reset their velocity before triggering crash feedbacks
        /// </summary>
        /// <returns></returns>
        IEnumerator PlayCrashFeedbacks()
        {
            // Waiting for the next physics step lets the crash velocity reset take effect before
            // the feedback plays.
            yield return new WaitForFixedUpdate();
            CrashFeedbacks.PlayFeedbacks();
        }
    }
}
