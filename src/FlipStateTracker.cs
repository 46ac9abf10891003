using UnityEngine;
using MoreMountains.Tools;

namespace Brirario
{
    [AddComponentMenu("Brirario/Utils/Flip State Tracker")]
    public class FlipStateTracker : MonoBehaviour
    {

        /// <summary>
        /// Taken in Start, so FixedUpdate calls before Start would find no controller.
        /// </summary>
        BrirarioController _brirarioController;

        // Object to track rotation of
        [Tooltip("Object to track rotation of")]
        public GameObject snowboard;
        [MMReadOnly]
        // Total degrees the player has rotated (meant to capture flipping)
        float totalDegreesRotated;

        // Amount the player must flip in either direction to receive a "flip" score
        [Tooltip("How many degrees the player must rotate in either direction for a flip to count as a score (Not in use)")]
        public float degreesForEligibleFlip = 330f;
        // Score for doing a frontflip
        [Tooltip("Score for each frontflip")]
        public int FrontflipScore = 100;
        // Score for doing a backflip
        [Tooltip("Score for each backflip")]
        public int BackflipScore = 100;

        public void Start()
        {
            _brirarioController = GetComponent<BrirarioController>();
        }

        /// <summary>
        /// Checks for score opportunities on every physics step.
        /// </summary>
        public void FixedUpdate()
        {
            // Crashing, touching a platform or taking damage throws away any partial rotation, so
            // a flip must be done in one clean airborne turn.
            if (_brirarioController.HasCrashed || _brirarioController.IsCollidingWithPlatform || _brirarioController.HasTakenDamage)
            {
                ResetRotation();
                return;
            }
            // Angular speeds of 1 or less are ignored, so slow drift does not add up into a flip.
            if (Mathf.Abs(_brirarioController.AngularVelocity) > 1f)
            {
                // The sign of angular velocity gives the direction; for example 400 degrees per
                // second over a 0.02 second step adds 8 degrees.
                float degreesToRotate = _brirarioController.AngularVelocity * Time.fixedDeltaTime;
                totalDegreesRotated += degreesToRotate;
                CheckForScoreOnRotation();
            }
        }

        /// <summary>
        /// Resets the total degrees rotated.
        /// </summary>
        void ResetRotation()
        {
            totalDegreesRotated = 0.0f;
        }

        /// <summary>
        /// Checks for a front or backflip in either rotation direction and records its score,
        /// depending on which way the player is facing.
        /// Resets rotation count on flip to make sure stable detection continues
        /// </summary>
        void CheckForScoreOnRotation()
        {
            // The whole-degree Euler angle is used to spot an upright board near 0 or 360 degrees.
            int currentDegreesRotated = (int)_brirarioController.EulerRotation;

            // A full negative turn counts, and so does half a turn that ends upright, so a landing
            // close to level still scores.
            if (totalDegreesRotated <= -360f || (currentDegreesRotated >= 355 && currentDegreesRotated <= 360 && totalDegreesRotated <= -180f))
            {
                // One rotation direction counts as a frontflip or a backflip depending on which
                // way the player is facing.
                if (_brirarioController.IsFacingRight)
                {
                    MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, "frontflip", FrontflipScore, true));
                }
                else
                {
                    MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, "backflip", BackflipScore, true));
                }
                // Resetting after each flip lets several flips in one jump each score separately.
                ResetRotation();
            }
            else if (totalDegreesRotated >= 360f || (currentDegreesRotated >= 0 && currentDegreesRotated <= 5 && totalDegreesRotated >= 180f))
            {
                if (_brirarioController.IsFacingRight)
                {
                    MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, "backflip", BackflipScore, true));
                }
                else
                {
                    MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, "frontflip", FrontflipScore, true));
                }
                ResetRotation();
            }

        }
    }
}
