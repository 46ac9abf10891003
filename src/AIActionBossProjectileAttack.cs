/*
 * On entry it fires one projectile from this object's position and sets the spawner as its Owner.
 * It then plays the fire feedbacks and sends the brain straight back to "Idle", so PerformAction
 * has nothing left to do.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Boss Projectile Attack")]
	public class AIActionBossProjectileAttack : AIAction
	{
		public GameObject projectilePrefab;

		public MMFeedbacks FireFeedbacks;

		public override void OnEnterState()
		{
			GameObject newWeapon = Instantiate(projectilePrefab, transform.position, Quaternion.identity);
			BrirarioProjectileDamageOnTouch damageOnTouch = newWeapon.GetComponent<BrirarioProjectileDamageOnTouch>();
			damageOnTouch.Owner = gameObject;

			FireFeedbacks.PlayFeedbacks();

			ActionInProgress = true;
			_brain.TransitionToState("Idle");
		}

		public override void PerformAction()
		{
		}
	}
}
