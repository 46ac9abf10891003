/*
 * After firing, eases the object's local position from where it stood on entry to
 * PositionRelativeToParent over TimeMoving, then requests TransitionToState.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Post Fire Movement")]
    public class AIActionPostFireMovement : AIActionMoveToTargetRelativeToParent
    {
        public override void OnEnterState()
        {
            _startPosition = transform.localPosition;
            _timeMovingElapsed = 0;
						// This override does not call the base entry logic, so it sets
						// ActionInProgress itself.
						ActionInProgress = true;
        }

		public override void PerformAction()
		{
			ProcessMove();
		}

		private void ProcessMove()
		{
			_timeMovingElapsed += Time.deltaTime;

			// The transition is requested, but the lerp below still runs this frame with a factor
			// above 1. Vector3.Lerp clamps that factor, so the object lands on the target.
			if (_timeMovingElapsed > TimeMoving)
			{
				_brain.TransitionToState(TransitionToState);
			}

			float lerpFactor = _timeMovingElapsed / TimeMoving;
			lerpFactor = lerpFactor * lerpFactor * lerpFactor * (lerpFactor * (6f * lerpFactor - 15f) + 10f);

			transform.localPosition = Vector3.Lerp(_startPosition, PositionRelativeToParent, lerpFactor);
		}
    }
}
