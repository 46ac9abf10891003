/*
 * Fires one projectile when the state is entered, then waits TimeInState seconds before moving the
 * brain to the configured TransitionToState. The waiting happens in Update rather than in
 * PerformAction, and it only runs while ActionInProgress is set.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Fire Homing Projectile")]
	public class AIActionFireHomingProjectile : AIAction
	{
		public GameObject projectilePrefab;
		[Tooltip("Amount of time to wait before transitioning to next state")]
		public float TimeInState = 1;
		[Tooltip("State to transition to")]
		public string TransitionToState = "PostAttackMovement";

		/// <summary>
		/// Reset on each entry, so every visit waits TimeInState after firing.
		/// </summary>
		private float timeInStateElapsed;

		public MMFeedbacks FireFeedbacks;

		public override void OnEnterState()
		{
			timeInStateElapsed = 0f;
			FireProjectile();

			base.OnEnterState();
		}

		protected void FireProjectile()
		{
			GameObject newWeapon = Instantiate(projectilePrefab, transform.position, Quaternion.identity);
			BrirarioProjectileDamageOnTouch damageOnTouch = newWeapon.GetComponent<BrirarioProjectileDamageOnTouch>();
			// Owner marks the shooter. DeflectionManager uses it to aim the counterattack beam and
			// the damage back at this object.
			damageOnTouch.Owner = gameObject;

			FireFeedbacks.PlayFeedbacks();
		}

		public void Update()
		{
			// While no action is in progress, this check keeps the timer from counting.
			if (!ActionInProgress)
			{
				return;
			}

			timeInStateElapsed += Time.deltaTime;

			if (timeInStateElapsed > TimeInState)
			{
				_brain.TransitionToState(TransitionToState);
			}
		}

		public override void PerformAction()
		{
		}
	}
}
