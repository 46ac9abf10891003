using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario 
{
	/// <summary>
	/// Add this AI Action to an AI Brain to have your character aim at the target and shoot at it
    /// 
    /// Animator parameters : none
	/// </summary>
	[AddComponentMenu("Brirario/Enemies/AI/Actions/Brirario AI Action Shoot")]
	public class BrirarioAIActionShoot : AIActionShoot 
	{
		private GameObject predictedTarget;
		private Vector3 predictedPlayerLocation;
		private Projectile Projectile;

		[Tooltip("The amount of time it should take the projectile to hit the target")]
		public float playerLeadTime = 1f;

		private Transform snowboardTarget;
		private Snowboard Snowboard;
		public string bulletName = "DefaultBullet-0";
		/// <summary>
		/// This empty Update shadows any Update in the base class.
		/// </summary>
		protected void Update()
		{
		}
		
		public override  void OnEnterState()
		{
			// Assumes the character already holds a weapon when the state is entered. A null
			// CurrentWeapon throws here.
			_weaponAim = _characterHandleWeapon.CurrentWeapon.gameObject.MMGetComponentNoAlloc<WeaponAim>();

			// Get the projectile weapon component that will reveal whether the shot was fired or not
			_projectileWeapon = _characterHandleWeapon.CurrentWeapon.gameObject.MMGetComponentNoAlloc<ProjectileWeapon>();
			// Requires a scene object named exactly "Snowboard".
			Snowboard = GameObject.Find("Snowboard").GetComponent<Snowboard>();
			
			// Aim at where the player will be in playerLeadTime seconds
			predictedPlayerLocation = Snowboard.futurePositionInSeconds(playerLeadTime);
			
			// Create a new target for aiming purposes to replace the actual target
			predictedTarget = new GameObject(Random.Range(-1000f,1000f).ToString());		
			// The aim point is fixed once on entry and is not updated while the shot is in flight.
			predictedTarget.transform.position = predictedPlayerLocation;
			
			// Cache the old target so we can restore later
			snowboardTarget = _brain.Target;
			
			// Assign the new target to the enemy's brain so we can aim at it
			_brain.Target = predictedTarget.transform;
			
			// Start performing the action
			ActionInProgress = true;

			// Turn the Enemy so he's facing towards his target
			TestFaceTarget();

			// Aim at the target
			TestAimAtTarget();
			// The aim is applied before Shoot, so the shot leaves along the predicted direction.
			_weaponAim.SetCurrentAim(_weaponAimDirection);

			// Fire the weapon
			Shoot();
			
			// Start a coroutine that waits until the raw projectile is found before assigning its speed and owner
			StartCoroutine(SetBulletSpeedAndOwner());
			StartCoroutine(DisableTargets());
		}
		
		// This coroutine will run until the projectile we fired is found.
		IEnumerator SetBulletSpeedAndOwner()
		{
			// Wait until the next fixed update to allow extra time for the weapons to fire
			yield return new WaitForFixedUpdate();
			
			// Search for all projectiles in the scene
			var bullets = Object.FindObjectsOfType<Projectile>();
			GameObject bulletObject = null;
			foreach (var bullet in bullets)
			{
				// Find the newly spawned projectile and change its vertical and horizontal speed so it hits the target
				if (!bullet.speedManuallySet)
				{
					bulletObject = bullet.gameObject;
					bullet.speedManuallySet = true;
					break;
				}
			}
			
			// Still looking for projectile, try again next fixed update
			if (bulletObject == null) 
			{
				// If nothing is found, this starts a fresh coroutine that waits one more fixed
				// step, and keeps doing so until a projectile appears.
				StartCoroutine(SetBulletSpeedAndOwner());
			}
			// We found the projectile, adjust the speed so it hits at the target
			else
			{
				Projectile = bulletObject.GetComponent<Projectile>();
				// The projectile detonator counts the shooter object as himself. 
				// We need to update this so it doesn't hit itself and detonate instantly
				Projectile.shooterObject = this.gameObject;
				Debug.Log(Projectile.shooterObject);
				
				var distance = predictedPlayerLocation - this.transform.position;
				// Speed grows with distance and shrinks with lead time, so the shot arrives in the
				// lead time. For example, a distance of 3 with a lead time of 1 gives 30.
				Projectile.Speed = distance.magnitude * 10 / playerLeadTime;
			}
		}

		/// <summary>
		/// Destroys the helper target after the lead time, plus 0.1 s of margin.
		/// </summary>
		IEnumerator DisableTargets()
		{
			// Wait playerLeadTime seconds before destroying the helper object
			yield return new WaitForSeconds(playerLeadTime + 0.1f);
			
			Destroy(predictedTarget);
		}
		
		public void OnDrawGizmos()
		{
			// visualized where the enemy is aiming
			if (ActionInProgress) 
			{
				Debug.DrawLine(transform.position, predictedPlayerLocation, MMColors.Pink);
			}
		}
	}    
}
