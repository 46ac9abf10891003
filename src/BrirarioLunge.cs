/*
 * Lets a nearly stopped, fully grounded rider lunge. CanLunge must be set, either by
 * BrirarioDecelerate's braking or by the cooldown. Both velocity components must be within
 * minSpeedToTriggerLunge. Stick input past the deadzone then applies lungeVector to the right or
 * reverseLungeVector to the left as an impulse. A lunge blocks further lunges until the cooldown
 * coroutine clears IsLunging and sets CanLunge again after cooldownTimeout. Holding jump
 * suppresses lunging.
 */
using System.Collections;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Lunge")]
	public class BrirarioLunge : BrirarioAbility
	{
		[Tooltip("Amount of time before initiating Lunge action, even if player is holding input")]
		public float cooldownTimeout = 1.0f;

		[Tooltip("The character must be going under this speed in order for lunge to trigger, otherwise, drag changes are applied via Brirario Horizontal Movement")]
		public float minSpeedToTriggerLunge = 1.5f;

		[Tooltip("The trajectory to apply to the snowboard rb2d when lunge is triggered")]
		public Vector2 lungeVector = new Vector2(20f, 15f);
		[Tooltip("The trajectory to apply to the snowboard rb2d when lunge is triggered and player is facing left")]
		public Vector2 reverseLungeVector = new Vector2(-20f, 15f);

		protected override void HandleInput(){}

		public void FixedUpdate()
		{
			Vector2 velocity = _brirarioController.Velocity;
			// Each velocity component is checked on its own. With the default 1.5, a velocity of
			// (1.4, 1.4) passes even though its magnitude is about 1.98.
			if(!_brirarioController.IsFullyGrounded || !_brirarioController.CanLunge || _brirarioController.IsLunging || _brirarioController.IsGrinding || _brirarioController.IsTumbling || _inputManager.JumpButton.State.CurrentState == MMInput.ButtonStates.ButtonPressed || _condition.CurrentState == CharacterStates.CharacterConditions.Paused || Mathf.Abs(velocity.y) > minSpeedToTriggerLunge || Mathf.Abs(velocity.x) > minSpeedToTriggerLunge){
				return;
			}

			if(_horizontalInput > _brirarioController.MovementDeadzone){
				Lunge(lungeVector);
			}else if (_horizontalInput < -_brirarioController.MovementDeadzone){
				Lunge(reverseLungeVector);
			}
		}

		private void Lunge(Vector2 direction){
			_brirarioController.ApplyImpulseForce(direction);
			// The flags are set right after the impulse, so the next physics step's checks already
			// block another lunge.
			_brirarioController.IsLunging = true;
			_brirarioController.CanLunge = false;
			base.StartCoroutine("ReenableLunge");
			PlayAbilityStartFeedbacks();
		}

		/// <summary>
		/// Started once per lunge; it is what restores lunging after cooldownTimeout.
		/// </summary>
		private IEnumerator ReenableLunge(){
			yield return new WaitForSeconds(cooldownTimeout);
			_brirarioController.IsLunging = false;
			_brirarioController.CanLunge = true;
		}
	}
}
