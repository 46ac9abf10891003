/*
 * Base for moves toward a point in the parent's local space. It holds the move duration, the local
 * target, the next state name, and the timer and start position that subclasses set and drive.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Move To Target Relative To Parent")]
    public class AIActionMoveToTargetRelativeToParent : AIAction
    {
        [Tooltip("Amount of time for movement to target after Tell")]
        public float TimeMoving = 1;
        [Tooltip("Position to move relative to parent")]
        public Vector3 PositionRelativeToParent = new Vector3(0,0,0);
				[Tooltip("State to transition to")]
				public string TransitionToState;

        protected float _timeMovingElapsed;
				protected Vector3 _startPosition;

        public override void OnEnterState()
        {
            base.OnEnterState();
        }

		public override void PerformAction()
		{

		}
    }
}
