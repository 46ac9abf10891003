/*
 * Moves an enemy into a slot on its brain's target. Entry reparents it under _brain.Target and
 * records its start position. Each frame it eases toward the parent's position over TimeToTarget
 * and stops there.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
  [AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Move To Carrier Slot")]
	public class AIActionMoveToCarrierSlot : AIAction
	{
		public MMFeedbacks MoveToCarrierFeedbacks;
		public float TimeToTarget;

		private float _timeToTargetElapsed;
		private Vector3 _startPosition;

    public override void OnEnterState()
    {
      transform.parent = _brain.Target;

			_startPosition = transform.position;
			MoveToCarrierFeedbacks.PlayFeedbacks();
      base.OnEnterState();
    }

		public override void PerformAction()
		{
			_timeToTargetElapsed += Time.deltaTime;

			if (_timeToTargetElapsed > TimeToTarget)
			{
				_timeToTargetElapsed = TimeToTarget;
			}

			float lerpFactor = _timeToTargetElapsed / TimeToTarget;
			// This is the smootherstep curve 6t⁵ - 15t⁴ + 10t³: t of 0.25 gives about 0.10 and t
			// of 0.5 gives 0.5, with zero speed at both ends.
			lerpFactor = lerpFactor * lerpFactor * lerpFactor * (lerpFactor * (6f * lerpFactor - 15f) + 10f);

			transform.position = Vector3.Lerp(_startPosition, transform.parent.position, lerpFactor);
		}
	}
}
