/*
 * Drives a boss melee strike. On entry it turns on the glove line and the melee damage component,
 * and it takes the player transform from the BossWeaponAIBrain. Each frame it eases AttackObject
 * from this object toward the player and turns it to face the player. This action requests no
 * state change itself.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Boss Melee Attack")]
	public class AIActionBossMeleeAttack : AIAction
	{
		public GameObject AttackObject;
		[Tooltip("Time it takes for melee object to hit player")]
		public float AttackTime = 1f;

		private Transform _target;

		public MMFeedbacks AttackFeedbacks;

		float _timerElapsed;

		public override void OnEnterState()
		{
			_timerElapsed = 0f;
			AttackObject.GetComponent<BossBoxingGlove>().EnableLine();
			AttackObject.GetComponent<BrirarioMeleeDamageOnTouch>().enabled = true;
			_target = base.GetComponent<BossWeaponAIBrain>().PlayerTransform;
			AttackFeedbacks.PlayFeedbacks();
			ActionInProgress = true;
		}

		public override void PerformAction()
		{
			_timerElapsed += Time.deltaTime;

			// Clamping keeps lerpFactor at or below 1, so the object stops on the target instead
			// of passing it.
			if (_timerElapsed > AttackTime)
			{
				_timerElapsed = AttackTime;
			}

			float lerpFactor = _timerElapsed / AttackTime;

			// This is an ease-in curve: t of 0.5 gives 1 - cos(π/4), about 0.29, so the strike
			// starts slow and speeds up.
			lerpFactor = 1 - Mathf.Cos((lerpFactor * Mathf.PI) * 0.5f);

			// The start point is read again every frame, so the path follows the boss if it moves.
			Vector3 startPosition = this.gameObject.transform.position;
			AttackObject.transform.position = Vector3.Lerp(startPosition, _target.position, lerpFactor);

			AttackObject.transform.rotation = Quaternion.LookRotation(Vector3.forward, _target.position - AttackObject.transform.position);
		}
	}
}
