/*
 * Brakes a fully grounded rider who is not lunging, grinding or tumbling. Braking happens when the
 * stick points against the tracked facing: left normally, right after Flip. When braking brings
 * speed below EnableLungeSpeed, it sets CanLunge so the lunge ability can fire.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Decelerate")]
	public class BrirarioDecelerate : BrirarioAbility
	{
		[Tooltip("Magnitude of snowboard when considered 'stopped' and will allow the player to lunge (This value is squared for calculation) (this value is not related to BrirarioStop)")]
		public float EnableLungeSpeed = 2f;

		private string _inputDirection;
		private bool flipped = false;

		protected override void Initialization()
		{
			// Squared once so it can be compared directly with sqrMagnitude. The default 2 becomes
			// 4, which means speeds under 2.
			EnableLungeSpeed *= EnableLungeSpeed;
			base.Initialization();	
		}

		public override void Flip()
		{
			// Flip only toggles the tracked facing, which swaps the direction that brakes.
			flipped = !flipped;
		}

		protected override void HandleInput(){}

		public void FixedUpdate()
		{
			if(!_brirarioController.IsFullyGrounded || _brirarioController.IsLunging || _brirarioController.IsGrinding || _brirarioController.IsTumbling || _condition.CurrentState == CharacterStates.CharacterConditions.Paused){
				return;
			}

			SetInputDirection();

			if(!flipped){
				if(_inputDirection == "left"){
					Decelerate();
				}
			}else{
				if(flipped && _inputDirection == "right"){
					Decelerate();
				}
			}
		}

		private void Decelerate()
		{
			_brirarioController.ApplyBrakeForce();

			if(_brirarioController.Velocity.sqrMagnitude < EnableLungeSpeed){
				_brirarioController.CanLunge = true;
				return;
			}
		}

		private void SetInputDirection()
		{
			// Input inside MovementDeadzone sets the direction to null, which matches neither
			// branch, so no braking happens.
			if(_horizontalInput < -_brirarioController.MovementDeadzone){
				_inputDirection = "left";
			}else if(_horizontalInput > _brirarioController.MovementDeadzone){
				_inputDirection = "right";
			}else{
				_inputDirection = null;
				return;
			}
		}
	}
}
