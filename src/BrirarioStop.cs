/*
 * Brakes the rider while touching a platform and not lunging. Holding the primary modifier applies
 * brake force, or locks the snowboard once speed is under StopSpeed. Releasing it unlocks the
 * board. IsStopping follows whether the button is held.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Stop")]
	public class BrirarioStop : BrirarioAbility
	{
		[Tooltip("Magnitude of snowboard when considered 'stopped' and will lock the player in place (This value is squared for calculation)")]
		public float StopSpeed = 10f;

		protected override void Initialization()
		{
			// Squared once so it can be compared with sqrMagnitude. The default 10 becomes 100,
			// which means speeds under 10.
			StopSpeed *= StopSpeed;
			base.Initialization();
		}

		protected override void HandleInput() {}

		public void FixedUpdate()
		{
			if(_condition.CurrentState == CharacterStates.CharacterConditions.Paused || _brirarioController.IsTumbling){
				return;
			}

			if(!_brirarioController.IsCollidingWithPlatform || _brirarioController.IsLunging){
				return;
			}

			if(_inputManager.ShootAxis == MMInput.ButtonStates.ButtonPressed){
				if(_brirarioController.Velocity.sqrMagnitude < StopSpeed){
					_brirarioController.LockSnowboard();
				}else{
					_brirarioController.ApplyBrakeForce();
				}
				
				_brirarioController.IsStopping = true;
			}else{
				// Unlocking runs on every step the button isn't held, not only on the release
				// step.
				_brirarioController.UnlockSnowboard();
				_brirarioController.IsStopping = false;
			}
		}
	}
}
