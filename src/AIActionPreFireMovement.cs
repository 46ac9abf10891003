/*
 * Shows an attack tell while moving into firing position. Entry parents the object to the brain's
 * target and starts from the parent's origin. For TimeMoving seconds it grows TellSprite from zero
 * to double size and eases the object to PositionRelativeToParent, both on the same smootherstep
 * curve. After that it hides the sprite and requests TransitionToState.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Pre Fire Movement")]
    public class AIActionPreFireMovement : AIActionMoveToTargetRelativeToParent
    {
        [Tooltip("Sprite to inflate to show attack is coming")]
        public GameObject TellSprite;

        private Vector3 _spriteTargetScale = new Vector3(2,2,1);
        private Vector3 _spriteStartScale = new Vector3(0,0,0);

        /// <summary>
        /// The timer and the tell flag are reset on each entry, so every visit plays the tell and
        /// the move.
        /// </summary>
        private float _totalTimeElapsed = 0;

        private bool _tellStarted = false;
        private bool _moveStarted = false;

        public MMFeedbacks TellFeedbacks;

        public override void OnEnterState()
        {
						transform.parent = _brain.Target;
            // The start is zero in the new parent's local space, so the first frame snaps the
            // object onto the target's origin before easing outward.
            _startPosition = Vector3.zero;
            _totalTimeElapsed = 0;
            _tellStarted = false;
						base.OnEnterState();
        }

		public override void PerformAction()
		{
			_totalTimeElapsed += Time.deltaTime;

			// Once TimeMoving has passed, neither the tell nor the move updates again. The last
			// frame under the limit sets the final scale and position, which can be slightly short
			// of the targets.
			if (_totalTimeElapsed < TimeMoving)
			{
				ProcessTell();
				ProcessMove();
			}
			else
			{
				TellSprite.SetActive(false);
				_brain.TransitionToState(TransitionToState);
			}
		}

		void ProcessTell()
		{
			if (!_tellStarted)
            {
                TellFeedbacks.PlayFeedbacks();
                // The flag makes the tell feedbacks play once per entry.
                _tellStarted = true;
            }

			float lerpFactor = _totalTimeElapsed / TimeMoving;
            
			lerpFactor = lerpFactor * lerpFactor * lerpFactor * (lerpFactor * (6f * lerpFactor - 15f) + 10f);

			TellSprite.transform.localScale = Vector3.Lerp(_spriteStartScale, _spriteTargetScale, lerpFactor);
		}

		void ProcessMove()
		{
			if (!_moveStarted)
			{
				_moveStarted = true;
			}

			float lerpFactor = _totalTimeElapsed / TimeMoving;
			lerpFactor = lerpFactor * lerpFactor * lerpFactor * (lerpFactor * (6f * lerpFactor - 15f) + 10f);

			transform.localPosition = Vector3.Lerp(_startPosition, PositionRelativeToParent, lerpFactor);
		}
    }
}
